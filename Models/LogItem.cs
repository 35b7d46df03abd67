/*
 * Holds one log entry as a data contract, with every property a serialized member.
 */
using System;
using System.Runtime.Serialization;

namespace Models
{
    [DataContract]
    public class LogItem
    {
        /// <summary>
        /// Starts every string empty rather than null, the ID at zero and the timestamp at the
        /// local time of construction. A serializer that skips constructors, as
        /// DataContractSerializer does, leaves these defaults unapplied and keeps only what the
        /// payload sends.
        /// </summary>
        public LogItem()
        {
            ID = 0;
            Title = "";
            Artist = "";
            Type = "";
            Event = "";
            DateTimeStamp = DateTime.Now;
            Cart = "";
            Cut = "";
            Status = "";
            // Source defaults to minus one, unlike ID, which defaults to zero.
            Source = -1;
            SourceName = "";
            SentFrom = "";
        }

        [DataMember]
        public long ID { get; set; }
        [DataMember]
        public string Title { get; set; }
        [DataMember]
        public string Artist { get; set; }
        [DataMember]
        public string Type { get; set; }
        [DataMember]
        public string Event { get; set; }
        [DataMember]
        public DateTime DateTimeStamp { get; set; }
        [DataMember]
        public string Cart { get; set; }
        [DataMember]
        public string Cut { get; set; }
        [DataMember]
        public string Status { get; set; }
        [DataMember]
        public int Source { get; set; }
        [DataMember]
        public string SourceName { get; set; }
        [DataMember]
        public string SentFrom { get; set; }
    }
}
