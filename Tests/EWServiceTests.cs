/*
 * Tests the service against real files and compares what it reads back with what was written
 * through it. The constructor saves a server with a logger bin and a remote bin and two sources,
 * then builds one day folder of audio under a unique temp root. Dispose deletes the three settings
 * files and that root, so every test starts from the same state. WriteRecording makes a wav of
 * silence plus a .dat file beside it. The record-time and search tests read that .dat file, and
 * bin paths are relative with backslashes, as InBin shows.
 */
using EW.Enums;
using EWServiceLibrary;
using Models;
using NAudio.Wave;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Xunit;

// The settings files live in one machine-wide folder, so no two tests may run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Each test writes the settings through the service into the Client Services folder that the
    /// repositories read, and a bin of audio under the temp folder; both are removed after.
    /// </summary>
    public class EWServiceTests : IDisposable
    {
        // Found below CommonApplicationData once the service has written into it.
        static readonly Lazy<string> SettingsFolder = new Lazy<string>(() => Directory.GetDirectories(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Client Services", SearchOption.AllDirectories).Single());

        /// <summary>
        /// Today at 10:00, so the first recording is named 10.00.00.000.wav; the search test
        /// measures seconds from this moment.
        /// </summary>
        static readonly DateTime Start = DateTime.Today.AddHours(10);
        /// <summary>
        /// Names the day folder under the source folder; dddd gives the day name in the current
        /// culture, matching what the service is asked for.
        /// </summary>
        readonly string day = Start.ToString("yyyyMMdd_dddd");
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own root and leftovers
        /// of an earlier run cannot clash.
        /// </summary>
        readonly string root = Path.Combine(Path.GetTempPath(), "ew-tests-" + Guid.NewGuid().ToString("N"));
        readonly string wav;
        /// <summary>
        /// The recording WriteRecording makes with no offset, as a path inside logger bin 1.
        /// </summary>
        string InBin { get { return "Studio\\" + day + "\\10.00.00.000.wav"; } }
        readonly EWService service = new EWService();
        /// <summary>
        /// The scalar values here are compared back through Fields in the first test.
        /// </summary>
        readonly ServerInfo server = new ServerInfo { Address = "1 Main Street", AccessKey = 7, SerialNumber = 42 };
        /// <summary>
        /// ID and SourceID differ, and both flags are set away from their defaults, so the
        /// read-back assertion checks each field on its own.
        /// </summary>
        readonly SourceInfo remoteSource = new SourceInfo { ID = 6, SourceID = 9, SourceName = "Field", Comment = "van", BinNumber = 1, BinType = BIN_TYPE.REMOTE, IsVisible = false, IsDefault = true };

        public EWServiceTests()
        {
            // Both bins have ID 1 and differ only in Type, so a lookup by bin number 1 and LOGGER
            // lands in root/bin; the first test expects them back in this order.
            server.BinInfo = new ObservableCollection<BinInfo>
            {
                new BinInfo { ID = 1, Location = Path.Combine(root, "bin"), ShareName = "", IsVisible = true, Type = BIN_TYPE.LOGGER },
                new BinInfo { ID = 1, Location = Path.Combine(root, "remote"), ShareName = "Remote", Type = BIN_TYPE.REMOTE }
            };
            // The service answers with status strings, so success is asserted here; a failed save
            // then fails at setup, not later inside a test.
            Assert.Equal("UpdateServerInfoSuccess", service.UpdateServerInfo(server));
            // Studio sets no BinType, so it is LOGGER, the enum's first member; its SourceID 5 is
            // the number the search test passes.
            Assert.Equal("UpdateSourceInfoSuccess", service.UpdateSourceInfo(new List<SourceInfo> { new SourceInfo { ID = 5, SourceID = 5, SourceName = "Studio", BinNumber = 1 }, remoteSource }));

            // A 10 s recording from 10:00:00, one still recording, and an mp3 that starts at 11:00.
            string folder = Directory.CreateDirectory(Path.Combine(root, "bin", "Studio", day)).FullName;
            // Kept so tests can compare the listed size and the downloaded bytes with the file on
            // disk.
            wav = WriteRecording(folder);
            // A tilde prefix marks a file still being recorded; its ten zero bytes are listed
            // unless the caller asks to skip such files.
            File.WriteAllBytes(Path.Combine(folder, "~10.00.30.000.wav"), new byte[10]);
            // An mp3 counts as audio too and is listed both ways.
            File.WriteAllBytes(Path.Combine(folder, "11.00.00.000.mp3"), new byte[10]);
            // A non-audio file that no listing is expected to include.
            File.WriteAllText(Path.Combine(folder, "notes.txt"), "");
            // A real recording outside every bin, the target of the ".." listing and of the
            // download that climbs out of the bin.
            WriteRecording(Directory.CreateDirectory(Path.Combine(root, "outside")).FullName);
        }

        /// <summary>
        /// secondsAfterStart lets the search test add a second recording that starts 20 s later.
        /// </summary>
        static string WriteRecording(string folder, int secondsAfterStart = 0)
        {
            DateTime start = Start.AddSeconds(secondsAfterStart);
            // Formats the start time as the file name, e.g. 10:00:20 gives 10.00.20.000.wav.
            string path = Path.Combine(folder, start.ToString("HH.mm.ss.fff") + ".wav");
            // At 1000 samples per second, 16-bit and mono, one second is 2000 bytes, so 20000
            // bytes last 10 s: 10:00:05 falls inside and 10:00:20 does not.
            using (WaveFileWriter writer = new WaveFileWriter(path, new WaveFormat(1000, 16, 1)))
                writer.Write(new byte[20000], 0, 20000);
            // The .dat file has the wav's name, so both are found from the same path in the bin.
            using (BinaryWriter bw = new BinaryWriter(File.Create(Path.ChangeExtension(path, ".dat"))))
            {
                // GetAudioInfoDetails must return exactly these ticks as RecordTimeValue.
                bw.Write(start.Ticks);
                // BinaryWriter writes a string with a length prefix before the characters.
                bw.Write("Studio");
                bw.Write(0);
            }
            return path;
        }

        /// <summary>
        /// xUnit calls this after each test, removing the settings the constructor saved and every
        /// file under root.
        /// </summary>
        public void Dispose()
        {
            // SettingsFolder is resolved only here or later, after the service has created the
            // folder.
            foreach (string name in new[] { "ServerInfo.dat", "BinInfo.dat", "SourceInfo.dat" })
                File.Delete(Path.Combine(SettingsFolder.Value, name));
            Directory.Delete(root, true);
        }

        /// <summary>
        /// Listed as an array so Assert.Equal compares each scalar field in order; BinInfo is
        /// compared on its own.
        /// </summary>
        static object[] Fields(ServerInfo s)
        {
            return new object[] { s.AccessKey, s.Address, s.Address_2, s.City, s.CompanyName, s.ContactEmail, s.ContactName, s.ContactPhone,
                s.Country, s.Description, s.PostalCode, s.SerialNumber, s.ServerBuild, s.ServerName, s.ServerVersion, s.State_Province };
        }

        [Fact]
        public void UpdateServerInfo_then_GetServerInfo_gives_back_the_fields_and_bins()
        {
            ServerInfo read = service.GetServerInfo();

            Assert.Equal(SERVER_STATE.VALID_SERVER, read.ServerState);
            Assert.Equal(Fields(server), Fields(read));
            // Each bin is reduced to one concatenated string, so ID, location, share name,
            // visibility and type are checked together and in order.
            Assert.Equal(server.BinInfo.Select(b => b.ID + b.Location + b.ShareName + b.IsVisible + b.Type),
                read.BinInfo.Select(b => b.ID + b.Location + b.ShareName + b.IsVisible + b.Type));
        }

        [Fact]
        public void GetServerInfo_without_ServerInfo_dat_answers_from_the_legacy_key_check()
        {
            // With ServerInfo.dat gone, the service is expected to report not connected and a
            // ServerVersion of -1.
            File.Delete(Path.Combine(SettingsFolder.Value, "ServerInfo.dat"));

            ServerInfo read = service.GetServerInfo();

            Assert.Equal(SERVER_STATE.INVALID_NOT_CONNECTED, read.ServerState);
            Assert.Equal(-1, read.ServerVersion);
        }

        [Fact]
        public void GetSourceInfo_without_SourceInfo_dat_gives_the_legacy_shares_sources_of_the_bin_type()
        {
            File.Delete(Path.Combine(SettingsFolder.Value, "SourceInfo.dat"));
            // The shares \\<machine>\<name> Logger Bin and Remote Bin, as MONO_IOMAP maps them;
            // <name> is also the settings folder's first folder under /usr/share.
            string machine = "/" + Environment.MachineName;
            // The settings folder path splits on '/' into "", "usr", "share", then the name, so
            // index 3 picks that name.
            string shares = machine + "/" + SettingsFolder.Value.Split('/')[3];
            // Remembered so the finally block removes the machine folder only if this test created
            // it.
            bool machineExisted = Directory.Exists(machine);
            Directory.CreateDirectory(shares + " Logger Bin/Studio");
            Directory.CreateDirectory(shares + " Remote Bin/Field");
            // Two remote source folders; the service is expected to number them 0 and 1.
            Directory.CreateDirectory(shares + " Remote Bin/Van");
            try
            {
                Assert.Equal(new[] { "Studio" }, service.GetSourceInfo(BIN_TYPE.LOGGER).Select(s => s.SourceName));
                // Sorted because the order folders are enumerated in is not fixed.
                Assert.Equal(new long[] { 0, 1 }, service.GetSourceInfo(BIN_TYPE.REMOTE).Select(s => s.ID).OrderBy(id => id));
            }
            finally
            {
                Directory.Delete(shares + " Logger Bin", true);
                Directory.Delete(shares + " Remote Bin", true);
                if (!machineExisted) Directory.Delete(machine);
            }
        }

        [Fact]
        public void UpdateSourceInfo_then_GetSourceInfo_gives_each_bin_type_its_sources()
        {
            Assert.Equal(new[] { "Studio" }, service.GetSourceInfo(BIN_TYPE.LOGGER).Select(s => s.SourceName));
            SourceInfo read = Assert.Single(service.GetSourceInfo(BIN_TYPE.REMOTE));
            // The expected values are boxed, so ID needs 6L to equal a long; IsCurrent is expected
            // to be true though it was never set.
            Assert.Equal(new object[] { 6L, 9, "Field", "van", 1, BIN_TYPE.REMOTE, false, true, true },
                new object[] { read.ID, read.SourceID, read.SourceName, read.Comment, read.BinNumber, read.BinType, read.IsVisible, read.IsDefault, read.IsCurrent });
        }

        [Fact]
        public void GetAudioInfo_lists_the_days_audio_and_skips_recording_files_only_when_asked()
        {
            // Ordinal order puts '~' after the digits, so the in-progress file sorts last.
            Assert.Equal(new[] { "10.00.00.000.wav", "11.00.00.000.mp3", "~10.00.30.000.wav" },
                service.GetAudioInfo("srv", 1, BIN_TYPE.LOGGER, "Studio", day, false).Select(a => a.Name).OrderBy(n => n, StringComparer.Ordinal));

            List<AudioInfo> finished = service.GetAudioInfo("srv", 1, BIN_TYPE.LOGGER, "Studio", day, true);
            Assert.Equal(new[] { "10.00.00.000.wav", "11.00.00.000.mp3" }, finished.Select(a => a.Name).OrderBy(n => n, StringComparer.Ordinal));
            AudioInfo first = finished.Single(a => a.Name == "10.00.00.000.wav");
            Assert.Equal(InBin, first.AudioFilePathInBin);
            Assert.Equal(new FileInfo(wav).Length, first.FileSize_Bytes);

            // Source ".." with day "outside" resolves to root/outside, which holds a recording,
            // yet the listing must be empty.
            Assert.Empty(service.GetAudioInfo("srv", 1, BIN_TYPE.LOGGER, "..", "outside", false));
            // Another request reading the bins at the same time.
            using (File.OpenRead(Path.Combine(SettingsFolder.Value, "BinInfo.dat")))
                Assert.Equal(3, service.GetAudioInfo("srv", 1, BIN_TYPE.LOGGER, "Studio", day, false).Count);
        }

        [Fact]
        public void GetAudioInfoDetails_reads_the_record_time_from_the_dat_file()
        {
            AudioInfo info = new AudioInfo { BinNumber = 1, BinType = BIN_TYPE.LOGGER, AudioFilePathInBin = InBin };

            Assert.Equal(Start.Ticks, service.GetAudioInfoDetails(info).RecordTimeValue);
        }

        [Fact]
        public void GetAudioInfoBySearchCriteria_finds_the_recording_that_covers_the_moment()
        {
            // Source 5 is Studio; 5 s after the start falls inside the 10 s recording.
            AudioInfo found = service.GetAudioInfoBySearchCriteria(5, Start.AddSeconds(5), true);

            Assert.Equal(InBin, found.AudioFilePathInBin);
            // 20 s after the start is past the end of the only recording, so nothing is found.
            Assert.Null(service.GetAudioInfoBySearchCriteria(5, Start.AddSeconds(20), true));
            WriteRecording(Path.GetDirectoryName(wav), 20);
            // Once a recording starts at exactly that moment, it is the one returned.
            Assert.Equal("10.00.20.000.wav", service.GetAudioInfoBySearchCriteria(5, Start.AddSeconds(20), true).Name);
        }

        [Fact]
        public void DownloadAudioFile_sends_the_file_and_refuses_a_path_out_of_its_bin()
        {
            AudioInfo info = new AudioInfo { BinNumber = 1, BinType = BIN_TYPE.LOGGER, AudioFilePathInBin = InBin };
            MemoryStream received = new MemoryStream();
            using (Stream stream = service.DownloadAudioFile(info))
                stream.CopyTo(received);

            Assert.Equal(File.ReadAllBytes(wav), received.ToArray());
            // From root/bin, this climbs to root/outside, a real file outside the bin.
            info.AudioFilePathInBin = "..\\outside\\10.00.00.000.wav";
            Assert.Throws<UnauthorizedAccessException>(() => service.DownloadAudioFile(info));
        }
    }
}
