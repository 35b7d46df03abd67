/*
 * Describes one source as a data contract, with its name, comment, bin number and type, and flags
 * for visible, current and default.
 */
using EW.Enums;
using System.Runtime.Serialization;

namespace Models
{
    [DataContract]
    public class SourceInfo
    {
        /// <summary>
        /// Defaults to a visible, current, non-default source named Source in logger bin 0.
        /// </summary>
        public SourceInfo()
        {
            ID = 0;
            SourceID = 0;
            SourceName = "Source";
            Comment = "";
            BinNumber = 0;
            BinType = BIN_TYPE.LOGGER;
            IsVisible = true;
            IsCurrent = true;
            IsDefault = false;
            BinPath = "";
        }

        [DataMember]
        public long ID { get; set; }
        [DataMember]
        public int SourceID { get; set; }
        [DataMember]
        public string SourceName { get; set; }
        [DataMember]
        public string Comment { get; set; }
        [DataMember]
        public int BinNumber { get; set; }
        /// <summary>
        /// BinPath has no DataMember attribute, so it is left out of serialization and a
        /// deserialized copy does not carry it.
        /// </summary>
        public string BinPath { get; set; }
        [DataMember]
        public BIN_TYPE BinType { get; set; }
        [DataMember]
        public bool IsVisible { get; set; }
        [DataMember]
        public bool IsCurrent { get; set; }
        [DataMember]
        public bool IsDefault { get; set; }
    }
}
