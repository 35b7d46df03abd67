using DAL.Interfaces;
using EW.Enums;
using Models;
using NAudio.Utils;
using NAudio.Wave;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DAL.Services.SearchServices
{
    /// <summary>
    /// Finds the logger recording that covers a given moment for one source.
    /// </summary>
    public class SearchService
    {
        public SearchService()
        {

        }
        /// <summary>
        /// Returns null when the source, the day folder or a covering file cannot be found.
        /// </summary>
        public AudioInfo Search(int source, DateTime timeStamp, bool filterIsRecording)
        {
            AudioInfo info = new AudioInfo();
            string searchPath = "";

            SourceInfoRepository sourceInfoRepository = new SourceInfoRepository();
            SourceInfo _sourceInfo = sourceInfoRepository.GetSourceInfoByID(BIN_TYPE.LOGGER, source);

            if (_sourceInfo == null) return null;

            BinInfoRepository binInfoRepository = new BinInfoRepository();

            string binLocation = binInfoRepository.GetBinLocation(_sourceInfo.BinNumber, BIN_TYPE.LOGGER);

            info.AudioFilePathInBin = _sourceInfo.BinPath;
            info.BinNumber = _sourceInfo.BinNumber;
            info.BinType = BIN_TYPE.LOGGER;
            info.LocalDisplayName = "";
            info.LocalFileFolder = "";
            info.LocalFilePath = "";
            info.LocalSaveName = "";
            info.Name = "";
            info.Path = "";
            info.RecordTimeValue = 0;
            info.Server = "";

            // Day folders are named like "20240305_Tuesday". The day name follows the current
            // culture, so it has to match the culture the recorder wrote the folders in.
            searchPath = binLocation + "\\" + _sourceInfo.SourceName + "\\" + timeStamp.ToString("yyyyMMdd_dddd") + "\\";

            string fileName = GetFile(searchPath, timeStamp);

            if (fileName == null)
                return null;

            info.Name = fileName;

            info.AudioFilePathInBin = _sourceInfo.SourceName + "\\" + timeStamp.ToString("yyyyMMdd_dddd") + "\\" + fileName;

            return info;
        }

        /// <summary>
        /// Files are sorted by name, which is their start time in "HH.mm.ss.fff" form. The last
        /// file starting before the timestamp is taken. It only counts as a match if the timestamp
        /// falls before that file's start plus its length.
        /// </summary>
        private string GetFile(string searchPath, DateTime timeStamp)
        {
            TimeSpan searchedTime = new TimeSpan(0, timeStamp.Hour, timeStamp.Minute, timeStamp.Second, timeStamp.Millisecond);

            int iHour = 0;
            int iMinute = 0;
            int iSecond = 0;
            int iMillisecond = 0;

            AudioInfoRepository repository = new AudioInfoRepository();

            if (Directory.Exists(searchPath))
            {
                // Name order equals time order only because the hours, minutes and seconds are
                // zero-padded to two digits.
                List<FileInfo> Files = Directory.GetFiles(searchPath).Select(f => new FileInfo(f))
                .OrderBy(f => f.Name)
                .ToList();

                FileInfo lastFoundFile = null;
                FileInfo foundFile = null;

                foreach (FileInfo currentFile in Files)
                {
                    if (currentFile.Name.EndsWith(".dat"))
                    {
                        continue;
                    }

                    iHour = 0;
                    iMinute = 0;
                    iSecond = 0;
                    iMillisecond = 0;

                    // The first audio file is the default candidate, so a timestamp before every
                    // file checks against the first file.
                    if (lastFoundFile == null)
                        lastFoundFile = currentFile;

                    TimeSpan recordingTime;

                    try
                    {
                        //File is in the format HH.mm.ss.0000.wav

                        //Parse first two of file name as hour
                        iHour = Int32.Parse(currentFile.Name.Substring(0, 2));
                        //Parse second two of file name as minute
                        iMinute = Int32.Parse(currentFile.Name.Substring(3, 2));
                        //Parse third two of file name as second
                        iSecond = Int32.Parse(currentFile.Name.Substring(6, 2));
                        //Parse the following three of file name as millisecond
                        try
                        {
                            //Some Logger bins do not contain the millisecond marker in their sub directories

                            if (currentFile.Name.Length >= 15)
                                iMillisecond = Int32.Parse(currentFile.Name.Substring(9, 3));
                        }
                        catch (Exception ex)
                        {
                            iMillisecond = 0;
                        }
                    }
                    catch (Exception ex)
                    {
                        continue;
                    }

                    if (iHour < 0) iHour = 0;
                    if (iMinute < 0) iMinute = 0;
                    if (iSecond < 0) iSecond = 0;
                    if (iMillisecond < 0) iMillisecond = 0;

                    recordingTime = new TimeSpan(0, iHour, iMinute, iSecond, iMillisecond);

                    // A file starting exactly at the timestamp counts as "before" it, so the search
                    // goes on and that file is checked.
                    if (recordingTime.Ticks <= searchedTime.Ticks)
                    {
                        //The searchedTime we're looking for must occur after this file, go to next and store this file
                        lastFoundFile = currentFile;

                        continue;
                    }

                    //Once the next file's time is found to be larger,
                    //the last found file is the preceeding match for the searchedTime we're looking for
                    foundFile = lastFoundFile;

                    // The start comes from the .dat time value, not the file name, and the .dat
                    // must exist or this throws.
                    long creationTime = repository.GetRecordTimeStamp_Ticks(foundFile.FullName);

                    // The audio length is added to the start time. Example: a start of 10:00:00
                    // and a length of 30 min covers a timestamp up to just before 10:30:00.
                    TimeSpan soundDuration;
                    using (AudioFileReader reader = new AudioFileReader(foundFile.FullName)) soundDuration = reader.TotalTime;

                    //If the given searchedTime occurs during the duration of the sound bite
                    //We found a valid match
                    //Otherwise, this match was invalid, the audio request does not exist
                    if (searchedTime.Ticks < (creationTime + soundDuration.Ticks))
                    {
                        return foundFile.Name;
                    }

                    return null;
                }

                //If search stopped once past time requested, use match found in previous loop
                foundFile = lastFoundFile;

                if (foundFile == null)
                    return null;

                repository = new AudioInfoRepository();

                long creationDateActual = repository.GetRecordTimeStamp_Ticks(foundFile.FullName);

                TimeSpan duration;
                using (AudioFileReader reader = new AudioFileReader(foundFile.FullName)) duration = reader.TotalTime;
                if (searchedTime.Ticks < (creationDateActual + duration.Ticks))
                {
                    return foundFile.Name;
                }

                return null;
            }

            return null;
        }
    }
}
