/*
 * Loads and saves the server's registration details in ServerInfo.dat under the common application
 * data folder, alongside the bin list in BinInfo.dat. GetServerInfo reads that file when it is
 * present and marks the server VALID_SERVER. When the file is absent, it falls back to a legacy
 * check that reads an Int32 key from sec.dat on the machine's own logger share and compares it
 * with a value built from the current date. UpdateServerInfo writes both files, and its field
 * order must match ReadServerInfo exactly, since the file carries no field names.
 */
using DAL.Interfaces;
using EW.Enums;
using Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace DAL
{
    public class ServerInfoRepository : IServerInfoRepository
    {
        public ServerInfoRepository()
        {
        }

        //Public function
        public ServerInfo GetServerInfo()
        {
            ServerInfo serverInfo = new ServerInfo();

            string strCommonApplicationData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            string strReadFrom = strCommonApplicationData + @"\EchoWave\Latitude\Server\Client Services\ServerInfo.dat";

            if (File.Exists(strReadFrom) == false)
            {
                // In the legacy path, ServerVersion becomes 0 for any state whose name starts with
                // "VALID" and -1 otherwise.
                serverInfo.ServerState = ReadServerInfo_Legacy();

                if (serverInfo.ServerState.ToString().StartsWith("VALID"))
                    serverInfo.ServerVersion = 0;
                else
                    serverInfo.ServerVersion = -1;

                serverInfo.ServerBuild = "";
                return serverInfo;
            }

            // ReadServerInfo fills the same object it is given, so on a read failure the caller
            // still gets whatever fields were read first.
            serverInfo = ReadServerInfo(serverInfo, strReadFrom);

            return serverInfo;
        }

        //Public function
        public string UpdateServerInfo(ServerInfo serverInfo)
        {
            string strCommonApplicationData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            string strWriteTo = strCommonApplicationData + @"\EchoWave\Latitude\Server\Client Services\ServerInfo.dat";

            // Any failure, including one in the bin list save, returns the error string, and
            // ServerInfo.dat may by then already be rewritten.
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(strWriteTo));

                // Written in the order ReadServerInfo reads the fields back.
                using (BinaryWriter bw = new BinaryWriter(new FileStream(strWriteTo, FileMode.Create)))
                {
                    // Each Write overload is chosen by the property's declared type, so changing a
                    // property's type means changing the matching Read call in ReadServerInfo,
                    // which expects an Int32 here, an Int64 for SerialNumber and a double for
                    // ServerVersion.
                    bw.Write(serverInfo.AccessKey);
                    bw.Write(serverInfo.Address);
                    bw.Write(serverInfo.Address_2);
                    bw.Write(serverInfo.City);
                    bw.Write(serverInfo.CompanyName);
                    bw.Write(serverInfo.ContactEmail);
                    bw.Write(serverInfo.ContactName);
                    bw.Write(serverInfo.ContactPhone);
                    bw.Write(serverInfo.Country);
                    bw.Write(serverInfo.Description);
                    bw.Write(serverInfo.PostalCode);
                    bw.Write(serverInfo.SerialNumber);
                    bw.Write(serverInfo.ServerBuild);
                    bw.Write(serverInfo.ServerName);
                    bw.Write(serverInfo.ServerVersion);
                    bw.Write(serverInfo.State_Province);
                }

                // The bin collection is copied into a List and written out through
                // BinInfoRepository, replacing BinInfo.dat.
                new BinInfoRepository().SaveBinInfo(new List<BinInfo>(serverInfo.BinInfo));
            }
            catch (Exception)
            {
                return "UpdateServerInfoError";
            }

            return "UpdateServerInfoSuccess";
        }

        //Helper
        private ServerInfo ReadServerInfo(ServerInfo _serverInfo, string strReadFrom)
        {
            FileStream fs = new FileStream(strReadFrom, FileMode.Open, FileAccess.Read);
            BinaryReader br = new BinaryReader(fs);
            try
            {
                br.BaseStream.Position = 0;
                _serverInfo.AccessKey = br.ReadInt32();
                _serverInfo.Address = br.ReadString();
                _serverInfo.Address_2 = br.ReadString();
                _serverInfo.City = br.ReadString();
                _serverInfo.CompanyName = br.ReadString();
                _serverInfo.ContactEmail = br.ReadString();
                _serverInfo.ContactName = br.ReadString();
                _serverInfo.ContactPhone = br.ReadString();
                _serverInfo.Country = br.ReadString();
                _serverInfo.Description = br.ReadString();
                _serverInfo.PostalCode = br.ReadString();
                _serverInfo.SerialNumber = br.ReadInt64();
                _serverInfo.ServerBuild = br.ReadString();
                _serverInfo.ServerName = br.ReadString();
                _serverInfo.ServerVersion = br.ReadDouble();
                _serverInfo.State_Province = br.ReadString();
                br.Close();

                // VALID_SERVER and the bin list are set only once every field has been read; a
                // truncated file leaves ServerState as it was on entry.
                _serverInfo.ServerState = SERVER_STATE.VALID_SERVER;

                _serverInfo.BinInfo = ReadBinInfo();
            }
            catch (Exception ex)
            {
                br.Close();
                return _serverInfo;
            }
            return _serverInfo;
        }

        //Helper
        private SERVER_STATE ReadServerInfo_Legacy()
        {
            SERVER_STATE serverState = SERVER_STATE.INVALID_NOT_CONNECTED;

            string strComputerName = Environment.GetEnvironmentVariable("COMPUTERNAME");
            // The legacy key is read from the local machine's "CalneVel Logger Bin" share through
            // its UNC path.
            string strReadFrom = @"\\" + strComputerName + @"\EchoWave Logger Bin\sec.dat";

            // No key file means INVALID_NOT_CONNECTED; a file too short for an Int32 makes
            // GetLegacyServerKey throw out to the caller of GetServerInfo.
            if (File.Exists(strReadFrom) == false)
                return SERVER_STATE.INVALID_NOT_CONNECTED;

            serverState = SERVER_STATE.INVALID_KEY;

            int intSecurity = GetLegacyServerKey(strReadFrom);

            serverState = CheckLegacyServerKey(intSecurity);

            return serverState;
        }

        //Helper
        private ObservableCollection<BinInfo> ReadBinInfo()
        {
            // Reads BinInfo.dat with the same record layout BinInfoRepository uses, returns an
            // observable collection, and stops at the first unreadable record with the bins read
            // so far.
            ObservableCollection<BinInfo> returnObject = new ObservableCollection<BinInfo>();

            string strCommonApplicationData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            string strReadFrom = strCommonApplicationData + @"\EchoWave\Latitude\Server\Client Services\BinInfo.dat";

            if (File.Exists(strReadFrom) == false)
            {
                return returnObject;
            }

            FileStream fs = new FileStream(strReadFrom, FileMode.Open, FileAccess.Read);
            BinaryReader br = new BinaryReader(fs);
            br.BaseStream.Position = 0;
            try
            {
                while (br.BaseStream.Position < br.BaseStream.Length)
                {
                    BinInfo bi = new BinInfo();
                    bi.ID = br.ReadInt32();
                    bi.IsVisible = br.ReadBoolean();
                    bi.Location = br.ReadString();
                    bi.ShareName = br.ReadString();
                    bi.Type = (BIN_TYPE)Enum.Parse(typeof(BIN_TYPE), br.ReadString(), true);

                    returnObject.Add(bi);
                }
            }
            catch
            {
                br.Close();
                return returnObject;
            }
            br.Close();

            return returnObject;
        }

        //Helper
        private int GetLegacyServerKey(string strReadFrom)
        {
            // Opens the file with FileMode.Open and reads only its first four bytes, as a
            // little-endian Int32 key.
            FileStream fs = new FileStream(strReadFrom, FileMode.Open);
            BinaryReader br = new BinaryReader(fs);
            br.BaseStream.Position = 0;
            int intSecurity = br.ReadInt32();
            br.Close();
            return intSecurity;
        }

        //Helper
        private SERVER_STATE CheckLegacyServerKey(int intSecurity)
        {
            // The key is year times month times day, so day 15 of month 3 gives 45 times the year.
            // Yesterday and tomorrow keep today's year and month and change only the day number,
            // so on day 1 yesterday's day is the previous month's last day, such as 31, multiplied
            // by the current month.
            int currentKey = DateTime.Now.Year * DateTime.Now.Month * DateTime.Now.Day;
            int yesterdayKey = DateTime.Now.Year * DateTime.Now.Month * DateTime.Now.AddDays(-1).Day;
            int tomorrowKey = DateTime.Now.Year * DateTime.Now.Month * DateTime.Now.AddDays(1).Day;

            // Matching any of the three keys accepts a key built for the day before or after
            // today.
            if ((currentKey == intSecurity) || (yesterdayKey == intSecurity) || (tomorrowKey == intSecurity))
                return SERVER_STATE.VALID_LEGACY_SERVER;

            return SERVER_STATE.INVALID_KEY;
        }
    }
}
