/*
 * Pairs a source name and comment with four separate RECORD_STATE values, one each for log,
 * manual, remote and scheduled recording, all serialized as data contract members.
 */
using EW.Enums;
using System.Runtime.Serialization;

namespace Models
{
    [DataContract]
    public class RemotePanel
    {
        [DataMember]
        public string SourceName { get; set; }
        [DataMember]
        public string Comment { get; set; }
        [DataMember]
        public RECORD_STATE LogRecordState { get; set; }
        [DataMember]
        public RECORD_STATE ManualRecordState { get; set; }
        [DataMember]
        public RECORD_STATE RemoteRecordState { get; set; }
        [DataMember]
        public RECORD_STATE ScheduledRecordState { get; set; }
    }
}
