/*
 * Lists the kinds of equipment, with Unknown as the zero default.
 */
namespace ChamonixWPF.Class
{
    public enum EquipmentName
    {
        Unknown = 0,
        ARIES = 1,
        CRUX_D = 2,
    }
}
