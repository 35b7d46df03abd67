/*
 * Stores and loads the recording sources. GetSourceInfo and GetSourceInfoByID both go through
 * ReadSourceInfo, which reads SourceInfo.dat record by record in the layout UpdateSourceInfo
 * writes: bin number, bin type as text, comment, ID, three flags, source ID and name. Without that
 * file, it walks the machine's numbered logger and remote bin shares, makes one source per
 * subfolder, and then keeps only the requested type. No field holds state, so every call reads the
 * file or the shares again.
 */
using EW.Enums;
using DAL.Interfaces;
using Models;
using System;
using System.Collections.Generic;
using System.IO;

namespace DAL
{
    /// <summary>
    /// Reads recording sources from SourceInfo.dat, filtered by bin type. When that file is
    /// missing, it builds them from the legacy bin shares.
    /// </summary>
    public class SourceInfoRepository : ISourceInfoRepository
    {
        public SourceInfoRepository()
        {
        }

        //Public Method
        public List<SourceInfo> GetSourceInfo(BIN_TYPE _binType)
        {
            return ReadSourceInfo(_binType);
        }

        public SourceInfo GetSourceInfoByID(BIN_TYPE _binType, long ID)
        {
            // Each lookup rereads storage, and the first source in read order whose ID matches is
            // returned.
            List<SourceInfo> sourceInfo = ReadSourceInfo(_binType);

            foreach (SourceInfo _sourceInfo in sourceInfo)
            {
                // In legacy mode the IDs restart at zero for each type, so a logger source 0 and a
                // remote source 0 can both exist; reading only the requested bin type keeps the
                // match unambiguous.
                if (_sourceInfo.ID == ID)
                {
                    return _sourceInfo;
                }
            }

            // A null result means no source in the chosen bin type has this ID.
            return null;
        }

        //Public Method
        public string UpdateSourceInfo(List<SourceInfo> sourceInfo)
        {
            string strCommonApplicationData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            string strWriteTo = strCommonApplicationData + @"\EchoWave\Latitude\Server\Client Services\SourceInfo.dat";

            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(strWriteTo));

                // Written in the order ReadSourceInfo reads the fields back.
                using (BinaryWriter bw = new BinaryWriter(new FileStream(strWriteTo, FileMode.Create)))
                {
                    foreach (SourceInfo source in sourceInfo)
                    {
                        // The reader expects fixed widths here: 4 bytes for BinNumber and
                        // SourceID, 8 for ID and 1 for each flag. Changing a property's type
                        // changes what Write emits and shifts every later field.
                        bw.Write(source.BinNumber);
                        // Any bin type other than REMOTE is saved as "Logger", so it reads back as
                        // LOGGER.
                        bw.Write(source.BinType == BIN_TYPE.REMOTE ? "Remote" : "Logger");
                        bw.Write(source.Comment);
                        bw.Write(source.ID);
                        bw.Write(source.IsCurrent);
                        bw.Write(source.IsDefault);
                        bw.Write(source.IsVisible);
                        bw.Write(source.SourceID);
                        bw.Write(source.SourceName);
                    }
                }
            }
            catch (Exception)
            {
                // Any exception ends up here, including the one BinaryWriter throws when a string
                // field such as Comment is null.
                return "UpdateSourceInfoError";
            }

            return "UpdateSourceInfoSuccess";
        }

        //Helper
        private List<SourceInfo> ReadSourceInfo(BIN_TYPE _binType)
        {
            List<SourceInfo> sourceInfo = new List<SourceInfo>();

            string strCommonApplicationData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            string strReadFrom = strCommonApplicationData + @"\EchoWave\Latitude\Server\Client Services\SourceInfo.dat";

            if (!File.Exists(strReadFrom))
            {
                // The legacy builder returns sources of both types, and FindAll keeps only the
                // requested one.
                sourceInfo = ReadSourceInfo_Legacy(sourceInfo).FindAll(s => s.BinType == _binType);
                return sourceInfo;
            }

            //Note: Should not throw an exception because the file exists

            FileStream fs = new FileStream(strReadFrom, FileMode.Open, FileAccess.Read);
            using (BinaryReader br = new BinaryReader(fs))
            {
                br.BaseStream.Position = 0;
                // The loop runs while bytes remain, so an empty file gives an empty list.
                while (br.BaseStream.Position < br.BaseStream.Length)
                {
                    SourceInfo newSource = new SourceInfo();
                    newSource.BinNumber = br.ReadInt32();
                    // The bin type is a length-prefixed string, and it is compared
                    // case-sensitively with "Logger" and "Remote".
                    string strBinType = br.ReadString();
                    // Any other bin type string leaves BinType at the enum default.
                    if (strBinType == "Logger")
                        newSource.BinType = BIN_TYPE.LOGGER;
                    else if (strBinType == "Remote")
                        newSource.BinType = BIN_TYPE.REMOTE;
                    newSource.Comment = br.ReadString();
                    newSource.ID = br.ReadInt64();
                    newSource.IsCurrent = br.ReadBoolean();
                    newSource.IsDefault = br.ReadBoolean();
                    newSource.IsVisible = br.ReadBoolean();
                    newSource.SourceID = br.ReadInt32();
                    newSource.SourceName = br.ReadString();
                    // Only sources whose bin type equals the requested one are kept, and the whole
                    // file is always read.
                    if (_binType == newSource.BinType)
                    {
                        sourceInfo.Add(newSource);
                    }

                }
                // Unlike the bin reader, there is no try/catch here, so a truncated record throws to
                // the caller once the file is closed.
            }

            return sourceInfo;

        }

        //Helper
        private List<SourceInfo> ReadSourceInfo_Legacy(List<SourceInfo> sourceInfo)
        {
            // These counters run across all four shares, so IDs stay unique within a type.
            // Example: two folders in the first logger share and one in the second get IDs 0, 1
            // and 2.
            int key = 0;
            int remoteKey = 0;
            string strComputerName = System.Environment.MachineName;

            string strBinPath;

            // Checks up to four numbered shares per type. The first share has no suffix and the
            // rest are " 2" to " 4".
            for (int i = 0; i < 4; i++)
            {
                // Example: i = 2 gives " 3", so the share probed is the third one.
                string strEndNumber = " " + (i + 1).ToString();
                if (i == 0) strEndNumber = "";

                //Logger Bins
                string strBinLocation = @"\\" + strComputerName + @"\EchoWave Logger Bin" + strEndNumber;

                strBinPath = "CalneVel Logger Bin" + strEndNumber;

                if (Directory.Exists(strBinLocation))
                {
                    string[] dirs = Directory.GetDirectories(strBinLocation);
                    // Directory.GetDirectories applies no sort, so which folder gets which ID
                    // follows the order the file system returns.
                    foreach (string strDirectory in dirs)
                    {
                        DirectoryInfo dirInfo = new DirectoryInfo(strDirectory);

                        // ID and SourceID both take the running counter. BinNumber is not set, so
                        // it keeps its default.
                        SourceInfo newSource = new SourceInfo()
                        {
                            BinPath = strBinPath,
                            BinType = BIN_TYPE.LOGGER,
                            ID = key,
                            IsCurrent = true,
                            IsDefault = false,
                            IsVisible = true,
                            SourceID = key,
                            SourceName = dirInfo.Name
                        };

                        // Without a Comment.txt file, Comment keeps its default value.
                        if (File.Exists(strBinLocation + @"\" + dirInfo.Name + @"\Comment.txt"))
                        {
                            // Comment holds the path to Comment.txt, not its contents.
                            newSource.Comment = strBinLocation + @"\" + dirInfo.Name + @"\Comment.txt";
                        }

                        sourceInfo.Add(newSource);
                        key++;
                    }
                }

                //Remote Bins

                strBinLocation = @"\\" + strComputerName + @"\EchoWave Remote Bin" + strEndNumber;

                strBinPath = "CalneVel Remote Bin" + strEndNumber;

                // Remote shares follow the same steps as logger shares but use their own counter,
                // remoteKey.
                if (Directory.Exists(strBinLocation))
                {
                    string[] dirs = Directory.GetDirectories(strBinLocation);
                    foreach (string strDirectory in dirs)
                    {
                        DirectoryInfo dirInfo = new DirectoryInfo(strDirectory);

                        SourceInfo newSource = new SourceInfo()
                        {
                            BinPath = strBinPath,
                            BinType = BIN_TYPE.REMOTE,
                            ID = remoteKey,
                            IsCurrent = true,
                            IsDefault = false,
                            IsVisible = true,
                            SourceID = remoteKey,
                            SourceName = dirInfo.Name
                        };

                        if (File.Exists(strBinLocation + @"\" + dirInfo.Name + @"\Comment.txt"))
                        {
                            newSource.Comment = strBinLocation + @"\" + dirInfo.Name + @"\Comment.txt";
                        }

                        sourceInfo.Add(newSource);
                        remoteKey++;
                    }
                }
            }

            return sourceInfo;
        }
    }
}
