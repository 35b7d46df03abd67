/*
 * Describes one audio file as a data contract: its names, remote and local locations, the bin that
 * holds it, its record time and its size in bytes. All twelve properties are serialized members.
 */
using EW.Enums;
using System.Runtime.Serialization;

namespace Models
{
    [DataContract]
    public class AudioInfo
    {
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Path { get; set; }
        [DataMember]
        public string Server { get; set; }
        [DataMember]
        public string LocalFilePath { get; set; }
        [DataMember]
        public string LocalFileFolder { get; set; }
        [DataMember]
        public int BinNumber { get; set; }
        [DataMember]
        public BIN_TYPE BinType { get; set; }
        [DataMember]
        public string AudioFilePathInBin { get; set; }
        [DataMember]
        public string LocalDisplayName { get; set; }
        [DataMember]
        public string LocalSaveName { get; set; }
        /// <summary>
        /// No constructor sets defaults, so a new object keeps its strings null and these numbers
        /// at zero until they are assigned.
        /// </summary>
        [DataMember]
        public long RecordTimeValue { get; set; }
        [DataMember]
        public long FileSize_Bytes { get; set; }
    }
}
