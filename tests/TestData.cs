/*
 * Shared test helpers. NewHost composes every export in the plugin assembly. WriteDbc writes small
 * DBC files into a shared temp folder. Register writes such a file and adds it to NixlvApi's alias
 * table at 500000.
 */
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using NationalInstruments.Composition;
using NationalInstruments.XNET.Plugin.Refnums;
using NationalInstruments.XNET.RunTime.Plugin;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NationalInstruments.XNET.Plugin.Tests
{
    internal static class TestData
    {
        public static CompositionHost NewHost()
        {
            // The catalog is the assembly that holds DatabaseSelectCommandGroup, so each call
            // composes a new host over all of its exports.
            return new CompositionHost(new AssemblyCatalog(typeof(DatabaseSelectCommandGroup).Assembly));
        }

        /// <summary>
        /// Writes a DBC file with one ECU and the given frames, each with one signal.
        /// </summary>
        public static string WriteDbc(string fileName, bool canFd, params string[] frames)
        {
            // Every call uses the same folder, and WriteAllText overwrites a file of the same
            // name.
            string folder = Path.Combine(Path.GetTempPath(), "xnet-plugin-tests");
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, fileName);
            // Message IDs count from 1. For example, frames "Doors" give "BO_ 1 Doors: 8 Gateway"
            // and one 8-bit signal "DoorsValue". With no frames, only the node line is written.
            File.WriteAllText(path, "BU_: Gateway\n"
                + string.Concat(frames.Select((frame, i) => $"BO_ {i + 1} {frame}: 8 Gateway\n SG_ {frame}Value : 0|8@1+ (1,0) [0|255] \"\" Gateway\n"))
                + (canFd ? "BA_ \"BusType\" \"CAN FD\";\n" : string.Empty));
            return path;
        }

        public static void Register(string alias, params string[] frames)
        {
            // The file is named after the alias, so registering the same alias again rewrites the
            // same file.
            NixlvApi.NxdbAddAlias64(alias, WriteDbc(alias + ".dbc", false, frames), 500000);
        }
    }
}
