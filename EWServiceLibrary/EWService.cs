/*
 * Exposes a WCF service whose operations mostly hand their arguments straight to DAL repositories
 * or the search service and return the results unchanged. Because the instance mode is per call,
 * each request gets a fresh EWService and its own repository objects, so no state is shared
 * between requests. DownloadAudioFile looks up the bin folder, joins it with the file's path
 * inside the bin, checks that the resolved path stays inside that folder, and returns an open read
 * stream.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.ServiceModel;

using EW;
using Enums = EW.Enums;

using Models;

using DAL;
using DAL.Interfaces;

namespace EWServiceLibrary
{
    /// <summary>
    /// PerCall means the repository fields below are built anew for every incoming request.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall, ConcurrencyMode = ConcurrencyMode.Reentrant)]
    public class EWService : IEWService
    {
        readonly IServerInfoRepository serverInfoRepository = new ServerInfoRepository();
        readonly ISourceInfoRepository sourceInfoRepository = new SourceInfoRepository();
        readonly IAudioInfoRepository audioInfoRepository = new AudioInfoRepository();

        public ServerInfo GetServerInfo()
        {
            return serverInfoRepository.GetServerInfo();
        }

        public List<SourceInfo> GetSourceInfo(Enums.BIN_TYPE _binType)
        {
            return sourceInfoRepository.GetSourceInfo(_binType);
        }

        public List<AudioInfo> GetAudioInfo(string serverLocation, int binNumber, Enums.BIN_TYPE binType, string source, string date, bool filterIsRecording)
        {
            return audioInfoRepository.GetAudioInfo(serverLocation, binNumber, binType, source, date, filterIsRecording);
        }

        public AudioInfo GetAudioInfoDetails(AudioInfo audioInfo)
        {
            return audioInfoRepository.GetAudioInfoDetails(audioInfo);
        }

        public AudioInfo GetAudioInfoBySearchCriteria(int source, DateTime timeStamp, bool filterIsRecording)
        {
            // The search service is created per call rather than kept in a field.
            DAL.Services.SearchServices.SearchService searchService = new DAL.Services.SearchServices.SearchService();
            return searchService.Search(source, timeStamp, filterIsRecording);
        }

        public string UpdateServerInfo(ServerInfo serverInfo)
        {
            return serverInfoRepository.UpdateServerInfo(serverInfo);
        }

        public string UpdateSourceInfo(List<SourceInfo> sourceInfo)
        {
            return sourceInfoRepository.UpdateSourceInfo(sourceInfo);
        }

        public Stream DownloadAudioFile(AudioInfo audioInfo)
        {
            IBinInfoRepository binInfoRepository = new BinInfoRepository();
            string binLocation = binInfoRepository.GetBinLocation(audioInfo.BinNumber, audioInfo.BinType);

            // For example, bin "D:\Bin1" and "a\b.wav" give "D:\Bin1\a\b.wav".
            string audioFilePath = binLocation + @"\" + audioInfo.AudioFilePathInBin;

            // The trailing backslash makes the prefix end at a folder boundary, so a sibling such
            // as "D:\Bin10\x.wav" does not pass as inside "D:\Bin1".
            string binFullPath = Path.GetFullPath(binLocation + @"\");
            string audioFileFullPath = Path.GetFullPath(audioFilePath);
            // GetFullPath resolves ".." segments first, so a relative path that climbs out of the
            // bin fails this case-insensitive prefix test.
            if (!audioFileFullPath.StartsWith(binFullPath, StringComparison.OrdinalIgnoreCase))
            {
                throw new UnauthorizedAccessException(String.Format("The file {0} is not located in its bin folder", audioFilePath));
            }

            try
            {
                // The stream is returned open and is not disposed here.
                return File.OpenRead(audioFileFullPath);
            }
            catch (IOException ex)
            {
                // Only IOException is logged before being rethrown with its stack trace; other
                // exceptions propagate unlogged.
                Console.WriteLine(String.Format("An exception was thrown while trying to open file {0}", audioFilePath));
                Console.WriteLine("Exception is: ");
                Console.WriteLine(ex.ToString());
                throw;
            }
        }

        public ObservableCollection<LogItem> GetLogItems(string server, string searchType, DateTime from, DateTime to, int sourceID, string title, string artist, string cart, string cut, bool exact)
        {
            IExternalEventLogItemRepository externalEventLogItemRepository = new ExternalEventLogItemRepository();
            List<LogItem> results = externalEventLogItemRepository.GetExternalEventLogItems(server, searchType, from, to, sourceID, title, artist, cart, cut, exact);
            return new ObservableCollection<LogItem>(results);
        }

    }
}
