using System;
using System.Collections.Generic;
using System.Data;

namespace BriraTor.DataAccessLayer
{
    public class TStint<E> : System.Collections.CollectionBase, IStint<E>
    {

        /// <summary>
        /// Finds the first condition for this field and condition type; null when none matches.
        /// </summary>
        public TStintValue<E> this[E Field, StintType stinttype]
        {//索引器 通过关键字返回值 对象实体

            get
            {
                TStintValue<E> retval = null;
                foreach (TStintValue<E> item in List)
                {
                    if (item.Field.Equals(Field) && item.SType == stinttype)
                    {
                        retval = item;
                        break;
                    }
                }
                return retval;
            }

            // Assigning null removes the match; assigning a value replaces it in place, or appends
            // it when there is no match.
            set
            {
                for (int i = 0; i < List.Count; i++)
                {
                    TStintValue<E> item = (TStintValue<E>)List[i];
                    if (item.Field.Equals(Field) && item.SType == stinttype)
                    {
                        if (value == null)
                            List.RemoveAt(i);
                        else
                            List[i] = value;
                        return;
                    }
                }
                if (value != null)
                    List.Add(value);
            }
        }
        //删除全部Stint集合
        public void EmptyStint()
        {
            List.Clear();
        }

        public void AddStintLike(object value, params E[] Fields)
        {
            // The ID comes from the current count, moved on past any ID already in the list.
            string StintID = FreeStintID("Stint" + Count.ToString());

            List.Add(new TStintValue<E>(StintID, value, Fields));
        }

        public void AddStint(E Field, object value, DbType DataType)
        {
            AddStint(Field, value, DataType, StintType.Equal, IgnoreCase.none);
        }

        public void AddStint(E Field, object value, StintType stinttype, IgnoreCase ignorecase=IgnoreCase.none)
        {
            AddStint(Field, value, DbType.Object, stinttype, ignorecase);
        }

        /// <summary>
        /// A second call for the same field and condition type changes only the value; the data
        /// type and case option of the first call stay.
        /// </summary>
        public void AddStint(E Field, object value, DbType DataType = DbType.Object, StintType stinttype = StintType.Equal, IgnoreCase ignorecase = IgnoreCase.none)
        {
            TStintValue<E> StintVal = this[Field, stinttype];
            if (StintVal == null)
            {
                // The enum member name is the ID, which makes parameter names readable; on a clash
                // it falls back to "Stint" plus a number that no other condition holds.
                string StintID = FreeStintID(Enum.GetName(typeof(E), Field));
                List.Add(new TStintValue<E>(StintID, Field, stinttype, value, DataType, ignorecase));
            }
            else
                StintVal.SValue = value;

        }

        /// <summary>
        /// The wanted ID, or else the first "Stint" plus a number from the count on, that no
        /// condition in the list holds.
        /// </summary>
        private string FreeStintID(string StintID)
        {
            for (int n = Count; List.Cast<TStintValue<E>>().Any(item => item.StintID == StintID); n++)
                StintID = "Stint" + n.ToString();
            return StintID;
        }

        public bool HasStint(E Field, StintType SType = StintType.Equal)
        {
            return this[Field, SType] != null;
        }

        public void Dispose()
        {
            Clear();
        }
    }
}
