/*
 * Holds one search condition: a field, a comparison type and a value, or, for a like condition,
 * one value matched against several fields. StintID tells the entries of one set apart.
 */
using System;
using System.Data;

namespace BriraTor.DataAccessLayer
{
    public class TStintValue<E>
    {
        public TStintValue(string StintID, E SField, StintType SType, object SValue, DbType DataType, IgnoreCase ignorecase)
        {
            this.StintID = StintID;
            Field = SField;
            this.SType = SType;
            this.SValue = SValue;
            this.DataType = DataType;
            this.ignorecase = ignorecase;
        }

        /// <summary>
        /// In the like form Field stays at its default value, while the type is fixed to String and
        /// SType to Like.
        /// </summary>
        public TStintValue(string StintID, object SValue, E[] LikeFields)
        {
            this.StintID = StintID;
            this.SValue = SValue;
            DataType = DbType.String;
            this.LikeFields = LikeFields;

            SType = StintType.Like;
            isLike = true;
        }


        public E Field { get; set; }
        public bool isLike { get; set; } = false;

        /// <summary>
        /// Empty by default, so code that skips entries with no like fields passes over ordinary
        /// conditions.
        /// </summary>
        public E[] LikeFields { get; set; } = new E[0];

        public StintType SType { get; set; }
        public object SValue { get; set; }
        public string StintID { get; set; }
        public DbType DataType { get; set; } = DbType.Object;//判断 如果类型为 Object 时 系统自动判断类型

        public IgnoreCase ignorecase { get; set; } = IgnoreCase.none;
    }
}
