using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels; 

using EW;
using Enums = EW.Enums;
using Models;

namespace EWServiceLibrary
{
    /// <summary>
    /// DownloadAudioFile returns a bare Stream, so the binding it is hosted on must allow streamed
    /// transfer for large audio files.
    /// </summary>
    [ServiceContract]
    public interface IEWService
    {
        [OperationContract]
        ServerInfo GetServerInfo();
        [OperationContract]
        List<SourceInfo> GetSourceInfo(Enums.BIN_TYPE _binType);
        [OperationContract]
        List<AudioInfo> GetAudioInfo(string serverLocation, int binNumber, Enums.BIN_TYPE binType, string source, string date, bool filterIsRecording);
        [OperationContract]
        AudioInfo GetAudioInfoDetails(AudioInfo audioInfo);
        /// <summary>
        /// The parameter is named date here but timeStamp in the implementation; message parts
        /// follow the names declared in this contract.
        /// </summary>
        [OperationContract]
        AudioInfo GetAudioInfoBySearchCriteria(int source, DateTime date, bool filterIsRecording);
        [OperationContract]
        string UpdateServerInfo(ServerInfo serverInfo);
        [OperationContract]
        string UpdateSourceInfo(List<SourceInfo> sourceInfo);
        /// <summary>
        /// Pass the path to a music audio file which is on the server. A stream file permitting a download is returned.
        /// </summary>
        /// <param name="AudioInfo">The AudioInfo object of the file on the server that we need to transmit to the client</param>
        /// <returns>A file stream that allow the clients to download an audio file from a server</returns>
        [OperationContract]
        System.IO.Stream DownloadAudioFile(AudioInfo AudioInfo);
        /// <summary>
        /// Exact is passed through to the log repository with the title, artist, cart and cut
        /// search values.
        /// </summary>
        [OperationContract]
        ObservableCollection<LogItem> GetLogItems(
            string Server, string SearchType, DateTime From, DateTime To, int SourceID, string Title, string Artist, string Cart, string Cut, bool Exact);

    }

    /// <summary>
    /// No contract here names this interface as its callback contract, so no operation in this file
    /// can invoke OnCallback.
    /// </summary>
    public interface IMyServiceCallback
    {
        [OperationContract]
        void OnCallback();
    }
}
