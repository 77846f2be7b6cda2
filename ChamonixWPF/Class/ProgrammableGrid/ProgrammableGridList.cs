/*
 * Holds a grid program as an ordered list of units. The list starts as a Start unit numbered 1
 * followed by an End unit numbered 2, both on creation and after Clear. List positions and unit
 * numbers are separate: the indexer, Insert and Remove work on positions, and GetListNo maps a
 * unit number to its position.
 */
using ChamonixWPF.Class;
using System.Collections.Generic;
using System.Linq;

namespace ChamonixWPF.Class.ProgrammableGrid
{
    /// <summary>
    /// プログラマブルグリッド用リスト
    /// </summary>
    public class ProgrammableGridList
    {
        // プログラム保持用リスト
        private List<ProgrammableGridUnit> programmableGridUnits = new();

        public ProgrammableGridList()
        {
            // Start comes before End, so units inserted at positions 1 to Count - 1 land between
            // them.
            programmableGridUnits.Add(CreateUnit.CreateStart(1));
            programmableGridUnits.Add(CreateUnit.CreateEnd(2));
        }

        /// <summary>
        /// インデッサ（ListNoにアクセス。0が先頭）
        /// </summary>
        public ProgrammableGridUnit this[int i]
        {
            get { return programmableGridUnits[i]; }
        }

        /// <summary>
        /// リストの要素数を返す
        /// </summary>
        public int Count
        {
            get { return programmableGridUnits.Count; }
        }

		/// <summary>
		/// リストのユニットNo.の最大値を返す
		/// </summary>
		public int MaxUnitNo
		{
			// Enumerable.Max throws on an empty list, which happens only after every unit, Start
			// and End included, has been removed.
			get { return programmableGridUnits.Max(x => x.UnitNo); }
		}

		/// <summary>
		/// リストの全要素削除
		/// </summary>
		public void Clear()
        {
            programmableGridUnits.Clear();
            programmableGridUnits.Add(CreateUnit.CreateStart(1));
            programmableGridUnits.Add(CreateUnit.CreateEnd(2));
        }

		/// <summary>
		/// 指定のリスト番号の位置へ要素を挿入（挿入されたリスト番号以降の要素は１つ後ろにずれる）
		/// </summary>
		/// <param name="listNo">指定リスト番号</param>
		/// <param name="unit">ユニット</param>
		public void Insert(int listNo, ProgrammableGridUnit unit)
        {
            // Positions from 0 to Count are allowed; units at and after listNo move back by one.
            programmableGridUnits.Insert(listNo, unit);
        }

		/// <summary>
		/// 指定のリスト番号の要素を削除（削除されたリスト番号以降の要素は１つ前にずれる）
		/// </summary>
		/// <param name="listNo">削除対象の要素番号</param> 
		public void Remove(int listNo)
        {
            programmableGridUnits.RemoveAt(listNo);
        }

		/// <summary>
		/// listNoからlen数ぶん、後ろの要素を削除（削除されたリスト番号以降の要素は前にずれる）
		/// </summary>
		/// <param name="listNo"></param>
		/// <param name="len"></param>
		public void RemoveRange(int listNo, int len)
        {
            programmableGridUnits.RemoveRange(listNo, len);

        }

		/// <summary>
		/// 指定したプログラム行（ユニット番号）のリスト番号取得
		/// </summary>
		/// <param name="unitNo">指定するユニット番号</param>
		/// <returns></returns>
		public int GetListNo(int unitNo)
        {
            // Returns the position of the first unit with that number, or -1 when no unit has it;
            // using -1 with the indexer throws.
            int cnt = -1;
            for (int i = 0; i < programmableGridUnits.Count; i++)
            {
                if (unitNo == programmableGridUnits[i].UnitNo)
                {
                    cnt = i;
                    break;
                }
            }
            return cnt;
        }

    }
}
