/*
 * Describes one storage bin as a data contract: its ID, share name, location, visibility and bin
 * type, all serialized.
 */
using EW.Enums;
using System;
using System.Runtime.Serialization;

namespace Models
{
    [DataContract]
    public class BinInfo
    {
        [DataMember]
        public string ShareName { get; set; }
        [DataMember]
        public int ID { get; set; }
        [DataMember]
        public string Location { get; set; }
        [DataMember]
        public bool IsVisible { get; set; }
        [DataMember]
        public BIN_TYPE Type { get; set; }
    }
}
