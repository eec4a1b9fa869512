using System;
using System.IO;
using Start;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>A run of the game from scene 0 in a fresh data folder, as the start boots it.</summary>
    public sealed class GameRun : IDisposable
    {
        public string DataFolder { get; } = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        public Phone Phone { get; }

        public GameRun(string serverUrl = null)
        {
            Phone = Phone.Boot(DataFolder, serverUrl);
        }

        public void Dispose()
        {
            try { Directory.Delete(DataFolder, true); } catch (IOException) { }
        }
    }
}
