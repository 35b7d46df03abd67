/*
 * Reads and writes the bin list kept in BinInfo.dat under the common application data folder. The
 * file is a flat run of records, each holding an Int32 ID, a Boolean visibility flag, the location
 * and the share name as length-prefixed strings, and the bin type as its enum name. Readers walk
 * the records until the end of the stream. A save rewrites the whole file, so the reading loops
 * and SaveBinInfo must keep the same field order.
 */
using DAL.Interfaces;
using EW.Enums;
using Models;
using System;
using System.Collections.Generic;
using System.IO;

namespace DAL
{
    public class BinInfoRepository : IBinInfoRepository
    {
        public List<BinInfo> GetBinInfo()
        {
            List<BinInfo> returnList = new List<BinInfo>();

            string strCommonApplicationData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            string strReadFrom = strCommonApplicationData + @"\EchoWave\Latitude\Server\Client Services\BinInfo.dat";

            // With no file yet, callers get an empty list rather than an error.
            if (File.Exists(strReadFrom) == false)
            {
                return returnList;
            }

            FileStream fs = new FileStream(strReadFrom, FileMode.Open, FileAccess.Read);
            BinaryReader br = new BinaryReader(fs);
            br.BaseStream.Position = 0;
            try
            {
                while (br.BaseStream.Position < br.BaseStream.Length)
                {
                    BinInfo newBin = new BinInfo();
                    newBin.ID = br.ReadInt32();
                    newBin.IsVisible = br.ReadBoolean();
                    newBin.Location = br.ReadString();
                    newBin.ShareName = br.ReadString();
                    // The type name is parsed ignoring case; an unknown name or a record cut short
                    // throws, and the catch below returns the bins read before it.
                    newBin.Type = (BIN_TYPE)Enum.Parse(typeof(BIN_TYPE), br.ReadString(), true);
                    returnList.Add(newBin);
                }
            }
            catch
            {
                br.Close();
                return returnList;
            }
            br.Close();

            return returnList;
        }

        public BinInfo GetBinInfo(int BinNumber, BIN_TYPE binType)
        {
            BinInfo returnInfo = new BinInfo();
            return returnInfo;
        }

        /// <summary>
        /// Returns the Location of the bin whose ID and type both match, or an empty string when
        /// the file is missing or nothing matches; AudioInfoRepository treats that empty string as
        /// no folder.
        /// </summary>
        public string GetBinLocation(int BinNumber, BIN_TYPE BinType)
        {
            string strCommonApplicationData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            string strReadFrom = strCommonApplicationData + @"\EchoWave\Latitude\Server\Client Services\BinInfo.dat";
            string ReturnValue = "";

            if (File.Exists(strReadFrom) == false)
            {
                return "";
            }

            FileStream fs = new FileStream(strReadFrom, FileMode.Open, FileAccess.Read);
            BinaryReader br = new BinaryReader(fs);
            br.BaseStream.Position = 0;
            try
            {
                while (br.BaseStream.Position < br.BaseStream.Length)
                {
                    BinInfo newBin = new BinInfo();
                    newBin.ID = br.ReadInt32();
                    newBin.IsVisible = br.ReadBoolean();
                    newBin.Location = br.ReadString();
                    newBin.ShareName = br.ReadString();
                    newBin.Type = (BIN_TYPE)Enum.Parse(typeof(BIN_TYPE), br.ReadString(), true);

                    // The scan does not stop at a match, so if two records share an ID and type,
                    // the later record's location is returned.
                    if (newBin.ID == BinNumber && newBin.Type == BinType)
                        ReturnValue = newBin.Location;
                }
            }
            catch
            {
                br.Close();
                return ReturnValue;
            }
            br.Close();

            return ReturnValue;
        }

        /// <summary>
        /// Writes BinInfo.dat in the layout GetBinInfo reads, with Type as its enum name.
        /// </summary>
        public void SaveBinInfo(List<BinInfo> BinInfo)
        {
            string strCommonApplicationData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            string strWriteTo = strCommonApplicationData + @"\EchoWave\Latitude\Server\Client Services\BinInfo.dat";

            // Creates the Client Services folder if needed, since FileMode.Create below only
            // creates or replaces the file and cannot make missing folders.
            Directory.CreateDirectory(Path.GetDirectoryName(strWriteTo));

            using (BinaryWriter bw = new BinaryWriter(new FileStream(strWriteTo, FileMode.Create)))
            {
                foreach (BinInfo bin in BinInfo)
                {
                    bw.Write(bin.ID);
                    bw.Write(bin.IsVisible);
                    bw.Write(bin.Location);
                    bw.Write(bin.ShareName);
                    bw.Write(bin.Type.ToString());
                }
            }
        }
    }
}
