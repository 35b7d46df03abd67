using DAL.Interfaces;
using EW.Enums;
using Models;
using NAudio.Wave;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace DAL
{
    /// <summary>
    /// Lists the audio files of one source and day inside a storage bin, and reads their record
    /// time from the matching .dat file.
    /// </summary>
    public class AudioInfoRepository : IAudioInfoRepository
    {
        public AudioInfoRepository()
        {
        }

        //Collection of AudioInfo Objects
        public List<AudioInfo> GetAudioInfo(string ServerLocation, int binNumber, BIN_TYPE binType, string source, string date, bool filterIsRecording)
        {
            //Collection of AudioInfo Objects
            List<AudioInfo> returnInfo = new List<AudioInfo>();

            //Get the actual physical location of the Bin directory
            IBinInfoRepository repository = new BinInfoRepository();
            // An empty string comes back when BinInfo.dat is missing or has no entry for this bin
            // number and type, so the empty check below covers both.
            string BinPhysicalLocation = repository.GetBinLocation(binNumber, binType);

            if (BinPhysicalLocation == null) return returnInfo;
            if (source == null) return returnInfo;
            if (date == null) return returnInfo;

            //Return an empty collection if the binLocation, source, or date are empty
            if (BinPhysicalLocation == "" || source == "" || date == "") return returnInfo;

            //Physcial path of the folder where the audio is located
            string fullBinPath = BinPhysicalLocation + "\\" + source + "\\" + date;

            //The folder must lie within the bin directory
            if (!IsWithinFolder(BinPhysicalLocation, fullBinPath)) return returnInfo;

            //Make sure the directory we're looking for exists
            if (!Directory.Exists(fullBinPath)) return returnInfo;

            //Retrieve a list of all the files in that folder
            string[] Files = Directory.GetFiles(fullBinPath);

            //Run through each file in the list
            string fileName = "";
            // Files are returned in the order Directory.GetFiles gives them; no sort is applied
            // here.
            foreach (string file in Files)
            {
                AudioInfo data = new AudioInfo();
                fileName = System.IO.Path.GetFileName(file);

                //Check for wav, mp3 and mp2 formats
                if (fileName.EndsWith(".wav") || fileName.EndsWith(".mp3") || fileName.EndsWith(".mp2"))
                {
                    //Check for files beginning with "~" (indicates uncompleted or corrupted file)
                    if (fileName.StartsWith("~") & filterIsRecording) continue;

                    //Check for files marked as hidden
                    if ((File.GetAttributes(file) & FileAttributes.Hidden) == FileAttributes.Hidden & filterIsRecording)
                    {
                        continue;
                    }

                    //Add the information of the file to the collection
                    FileInfo fileInfo = new FileInfo(file);
                    data.Name = System.IO.Path.GetFileName(file);
                    data.Path = file;
                    data.Server = ServerLocation;
                    data.BinNumber = binNumber;
                    data.BinType = binType;
                    // Path relative to the bin root, e.g.
                    // "Studio\20240101_Monday\10.00.00.000.wav"; GetAudioInfoDetails joins it back
                    // onto the bin location.
                    data.AudioFilePathInBin = source + "\\" + date + "\\" + data.Name;
                    data.FileSize_Bytes = fileInfo.Length;

                    returnInfo.Add(data);
                }
            } //End foreach (string file in Files)

            //Return collection of Audio Info
            return returnInfo;
        }

        /// <summary>
        /// Returns the same object it was given, with RecordTimeValue filled in from the .dat file
        /// beside the audio file.
        /// </summary>
        public AudioInfo GetAudioInfoDetails(AudioInfo audioInfo)
        {
            //Get the actual physical location of the Bin directory
            IBinInfoRepository repository = new BinInfoRepository();
            string BinPhysicalLocation = repository.GetBinLocation(audioInfo.BinNumber, audioInfo.BinType);

            //Physcial path of the AudioInfo.dat folder where the audio is located
            string fullPath = BinPhysicalLocation + "\\" + audioInfo.AudioFilePathInBin;
            // Swaps the last four characters for ".dat", so this only works for three-letter
            // extensions such as ".wav" or ".mp3".
            string datFilePath = fullPath.Substring(0, fullPath.Length - 4) + ".dat";

            // The same containment check as in GetAudioInfo keeps AudioFilePathInBin from reaching
            // outside the bin.
            if (!IsWithinFolder(BinPhysicalLocation, datFilePath)) return audioInfo;

            // A missing .dat file throws FileNotFoundException to the caller.
            // Read-only and shared, so a .dat that the recorder still holds open can be read.
            FileStream fs = new FileStream(datFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            using (BinaryReader br = new BinaryReader(fs))
            {
                br.BaseStream.Position = 0;
                audioInfo.RecordTimeValue = br.ReadInt64();
                // The string and int that follow the time value are read but not used.
                br.ReadString();
                br.ReadInt32();
            }

            return audioInfo;
        }

        /// <summary>
        /// Returns the time of day the recording started, in ticks, taken from the .dat file that
        /// sits next to the audio file.
        /// </summary>
        public long GetRecordTimeStamp_Ticks(string audioFilePath)
        {
            string datFilePath = audioFilePath.Substring(0, audioFilePath.Length - 4) + ".dat";

            FileStream fs = new FileStream(datFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            long CreationTimeRaw;
            using (BinaryReader br = new BinaryReader(fs))
            {
                br.BaseStream.Position = 0;
                CreationTimeRaw = br.ReadInt64(); //This is only the time, not the date.
            }

            // The stored value counts ticks from the file's creation date onward. Subtracting
            // midnight of that date leaves only the offset into the day. Example: a value equal to
            // that date's ticks plus 36,000,000,000 gives 36,000,000,000, which is 1 hour.
            long CreationDateActual = File.GetCreationTime(datFilePath).Date.Ticks; //This is the actual date... but not the time
            long returnValue = CreationTimeRaw - CreationDateActual;
            return returnValue;
        }

        /// <summary>
        /// Both paths are normalised and given a trailing separator before comparing. This stops
        /// "C:\Bin2" from counting as inside "C:\Bin". Any path error counts as outside.
        /// </summary>
        private static bool IsWithinFolder(string basePath, string path)
        {
            try
            {
                string baseFull = Path.GetFullPath(basePath).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
                string full = Path.GetFullPath(path).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
                return full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
