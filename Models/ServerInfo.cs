/*
 * Describes a server as a data contract: contact and address details, version, state and a list of
 * storage bins. The constructor fills in defaults and builds eight bins, first four of LOGGER type
 * and then four of REMOTE type. Indexes 0 to 3 are therefore logger bins and indexes 4 to 7 are
 * remote bins. Every property is serialized, including the bin collection.
 */
using EW.Enums;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace Models
{
    [DataContract]
    public class ServerInfo
    {
        /// <summary>
        /// AccessKey and ServerLocation are not set here, so a new object has AccessKey 0 and
        /// ServerLocation null. The state starts at STOPPED and the serial number at -1.
        /// </summary>
        public ServerInfo()
        {
            Address = "CalneVel";
            Address_2 = "";
            City = "Springfield";
            CompanyName = "CalneVel";
            ContactEmail = "support@vendor.example";
            ContactName = "CalneVel Support";
            ContactPhone = "+1 (555) 010.0000";
            Country = "United States Of America";
            Description = "CalneVel Server";
            PostalCode = "00000";
            SerialNumber = -1;
            ServerBuild = "";
            ServerName = "CalneVel Server";
            ServerVersion = 3.0;
            State_Province = "State";
            ServerState = SERVER_STATE.STOPPED;
            // The collection is created before both loops because they append to it. Assigning a
            // new collection to the property later drops these eight defaults.
            BinInfo = new ObservableCollection<BinInfo>();
            for (int i = 0; i < 4; i++)
            {
                string suffix = "";
                // Only later bins get a suffix: index 0 gives "CalneVel Logger Bin", index 1 gives
                // "CalneVel Logger Bin 2", index 3 gives "CalneVel Logger Bin 4".
                if (i > 0)
                    suffix = " " + (i + 1);

                // ID is left unset, so every default bin has ID 0 and an empty ShareName. Only
                // Location and Type tell the bins apart.
                var bin = new BinInfo()
                {
                    Location = "CalneVel Logger Bin" + suffix,
                    ShareName = "",
                    IsVisible = true,
                    Type = BIN_TYPE.LOGGER
                };

                BinInfo.Add(bin);
            }

            // Same naming as the logger loop, giving "CalneVel Remote Bin" through "CalneVel Remote
            // Bin 4".
            for (int i = 0; i < 4; i++)
            {
                string suffix = "";
                if (i > 0)
                    suffix = " " + (i + 1);

                // These are appended after all logger bins, so remote bins sit at indexes 4 to 7
                // while their names start again at the unnumbered form.
                var bin = new BinInfo()
                {
                    Location = "CalneVel Remote Bin" + suffix,
                    ShareName = "",
                    IsVisible = true,
                    Type = BIN_TYPE.REMOTE
                };

                BinInfo.Add(bin);
            }
        }

        [DataMember]
        public int AccessKey { get; set; }
        [DataMember]
        public string Address { get; set; }
        [DataMember]
        public string Address_2 { get; set; }
        [DataMember]
        public string City { get; set; }
        [DataMember]
        public string CompanyName { get; set; }
        [DataMember]
        public string ContactEmail { get; set; }
        [DataMember]
        public string ContactPhone { get; set; }
        [DataMember]
        public string ContactName { get; set; }
        [DataMember]
        public string Country { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public string PostalCode { get; set; }
        [DataMember]
        public long SerialNumber { get; set; }
        [DataMember]
        public string ServerBuild { get; set; }
        [DataMember]
        public string ServerName { get; set; }
        [DataMember]
        public double ServerVersion { get; set; }
        [DataMember]
        public string State_Province { get; set; }
        [DataMember]
        public SERVER_STATE ServerState { get; set; }
        [DataMember]
        public string ServerLocation { get; set; }
        /// <summary>
        /// The collection is serialized as a whole. A deserializer that skips the constructor
        /// yields only the bins in the payload, not the eight defaults.
        /// </summary>
        [DataMember]
        public ObservableCollection<BinInfo> BinInfo { get; set; }
    }
}
