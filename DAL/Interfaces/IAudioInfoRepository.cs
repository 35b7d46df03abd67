/*
 * Declares listing a bin folder's audio files and filling one file's details from its companion
 * record.
 */
using EW.Enums;
using Models;
using System.Collections.Generic;

namespace DAL.Interfaces
{
    public interface IAudioInfoRepository
    {
        List<AudioInfo> GetAudioInfo(string ServerLocation, int binNumber, BIN_TYPE binType, string source, string date, bool filterIsRecording);
        AudioInfo GetAudioInfoDetails(AudioInfo audioInfo);
    }
}
