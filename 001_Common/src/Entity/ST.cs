using System;
using System.Diagnostics;
using System.Xml.Serialization;
using Briririx.ParkMaster.Common.Auxiliary;

namespace Briririx.ParkMaster.Common.Entity
{
    /// <summary>
    /// This class serves for containing general fields of service tables.
    /// </summary>
    class ST
    {
        protected ST()
        {
        }

        #region Type-specifier classes

        /// <summary>
        /// Class of entity with Id primary key
        /// </summary>
        [Serializable]
        [DebuggerDisplay("Id={Id}")]
        internal abstract class DbPrimaryKey : IDescriptionFull
        {
            public bool IsDbAware { get { return Id != 0; } }


            /// <summary>
            /// Identifier of type
            /// </summary>
            [XmlAttribute]
            public int Id;

            public virtual string DescriptionFull
            {
                [DebuggerStepThrough]
                get
                {
                    string result = null;
                    return result;
                }
            }
        }

        /// <summary>
        /// Class of entity with Id primary key and ChangedAt field
        /// </summary>
        [Serializable]
        [DebuggerDisplay("Id={Id}, ChangedAt = {ChangedAt}")]
        internal class DbLocker : DbPrimaryKey
        {

            public override string DescriptionFull
            {
                get
                {
                  string result = null;
                    return result;
                }
            }

            public DateTime ChangedAt = Sydevia.ParkMaster.Common.Compat.Util.NO_DATE;
        }

        /// <summary>
        /// Class of entity with Code and Description fields
        /// </summary>
        [Serializable]
        [DebuggerDisplay("Id={Id}, ChangedAt = {ChangedAt}, Code={Code}, Description={Description}")]
        internal class DbCodeDesc : DbLocker
        {
            /// <summary>
            /// Code of entity
            /// </summary>
            [XmlAttribute]
            public string Code
            {
                [DebuggerStepThrough]
                get { return code; }
                [DebuggerStepThrough]
                set { code = value; }
            }

            /// <summary>
            /// Description of entity
            /// </summary>
            [XmlAttribute]
            public string Description
            {
                get
                {
                    return description;
                }
                set
                {
                    description = value;
                }
            }

            public override string DescriptionFull
            {
                get
                {
                    string result = "Код=" + code + ", Описание=" + description;
                    return result;
                }
            }

            internal string code = String.Empty;
            internal string description = String.Empty;
        }

        /// <summary>
        /// Class of entity with Id long primary key
        /// </summary>
        [DebuggerDisplay("Id={Id}")]
        internal class DbLongPK
        {
            public long Id;
        }

        /// <summary>
        /// Class of entity with Id long and CreatedAt primary key
        /// </summary>
        [DebuggerDisplay("Id={Id}, CreatedAt = {CreatedAt}")]
        internal class DbLongPKCreatedAt : DbLongPK
        {
            public DateTime CreatedAt = Sydevia.ParkMaster.Common.Compat.Util.NO_DATE;
        }

        #endregion
    }
}
