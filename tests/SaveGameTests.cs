using System;
using System.IO;
using System.Threading.Tasks;
using LoG;
using SilentOrbit.ProtocolBuffers;
using UnityEngine;
using Xunit;

namespace LoG.Tests
{
	public class SaveGameTests
	{
		private const SaveGameCategory Default = SaveGameCategory.Default;

		/// <summary>
		/// Each test gets its own GUID-named folder, so tests running at the same time do not share
		/// files.
		/// </summary>
		private static string NewFolder() => Path.Combine(Path.GetTempPath(), "LoG-save-" + Guid.NewGuid().ToString("N"));

		/// <summary>Made and injected as the program does, with "-working" pointing at the folder.</summary>
		private static async Task<T> InitAsync<T>(string folder) where T : SaveGameFile, new()
		{
			var injector = new Injector(new Zenject.DiContainer(null));
			injector.Bind(new CommandLine(new[] { "-working", folder }));
			injector.Bind(new Log("SaveGame"));
			T saveGame = injector.BindAndInject(new T());
			await saveGame.InitAsync();
			return saveGame;
		}

		[Fact]
		public async Task SavedValuesAreReadBackByFreshInstance()
		{
			string folder = NewFolder();
			var saveGame = await InitAsync<SaveGameUserFile>(folder);
			// Non-ASCII text checks that strings survive encoding.
			saveGame.SetString(Default, "name", "Åsa");
			saveGame.SetInt(Default, "gold", 42);
			saveGame.SetFloat(Default, "speed", 1.5f);
			saveGame.SetBool(Default, "tutorial", true);
			saveGame.SetByteArray(Default, "blob", new byte[] { 1, 255 });
			await saveGame.SaveAsync();

			Assert.True(File.Exists(Path.Combine(folder, "savegame", "UserSave", "Default.bin")));
			var fresh = await InitAsync<SaveGameUserFile>(folder);
			Assert.Equal("Åsa", fresh.GetString(Default, "name"));
			Assert.Equal(42, fresh.GetInt(Default, "gold"));
			Assert.Equal(1.5f, fresh.GetFloat(Default, "speed"));
			Assert.True(fresh.GetBool(Default, "tutorial"));
			Assert.Equal(new byte[] { 1, 255 }, fresh.GetByteArray(Default, "blob"));
			// A missing key returns the default passed in, or null for a string.
			Assert.Equal(7, fresh.GetInt(Default, "never", 7));
			Assert.Null(fresh.GetString(Default, "never"));
			Directory.Delete(folder, true);
		}

		[Fact]
		public async Task RayRoundTripsThroughStream()
		{
			var ray = new Ray(new Vector3(1, -2, 3), new Vector3(0, 0, 1));
			var stream = new MemoryStream();
			await ray.SerializeAsync(stream);
			stream.Position = 0;

			Ray read = await default(Ray).DeserializeStructAsync(stream);

			Assert.Equal(ray.origin, read.origin);
			Assert.Equal(ray.direction, read.direction);
			// Reading consumes exactly the bytes that were written.
			Assert.Equal(stream.Length, stream.Position);
		}

		[Fact]
		public async Task OtherVersionIsWipedAndSavedWithExpectedVersion()
		{
			string folder = NewFolder();
			string path = Path.Combine(folder, "savegame", "LocalMachineSave", "Default.bin");
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			var old = new SaveGameCategoryData();
			// The data is marked with version 5, while the machine file expects version 1, so
			// loading wipes it and rewrites it.
			old.Clear(5);
			old.SetInt("gold", 3);
			using (var file = File.Create(path))
				await old.SerializeAsync(file);

			var saveGame = await InitAsync<SaveGameLocalMachineFile>(folder);

			Assert.False(saveGame.KeyExists(Default, "gold"));
			var onDisk = new SaveGameCategoryData();
			using (var file = File.OpenRead(path))
				await onDisk.DeserializeAsync(file);
			Assert.Equal(1, onDisk.Version);
			Assert.False(onDisk.KeyExists("gold"));
			Directory.Delete(folder, true);
		}

		[Fact]
		public async Task OnlyChangedCategoriesAreWrittenAndClearsReachDisk()
		{
			string folder = NewFolder();
			string path = Path.Combine(folder, "savegame", "UserSave", "Default.bin");
			var saveGame = await InitAsync<SaveGameUserFile>(folder);
			saveGame.SetInt(Default, "gold", 1);
			saveGame.SetString(Default, "gold", "one");
			saveGame.SetInt(Default, "keep", 2);
			await saveGame.SaveAsync();
			File.Delete(path);

			// After the file is deleted, a save with nothing changed writes no file, so only
			// changed categories are written.
			await saveGame.SaveAsync();
			Assert.False(File.Exists(path));

			saveGame.ClearKey(Default, "gold");
			Assert.False(saveGame.KeyExists(Default, "gold"));
			await saveGame.SaveAsync();
			var fresh = await InitAsync<SaveGameUserFile>(folder);
			Assert.False(fresh.KeyExists(Default, "gold"));
			Assert.Equal(2, fresh.GetInt(Default, "keep"));

			long kept = new FileInfo(path).Length;
			fresh.ClearCategory(Default);
			await fresh.SaveAsync();
			// Clearing the category and saving writes a smaller file, so an emptied category still
			// reaches disk.
			Assert.True(new FileInfo(path).Length < kept);
			Assert.False((await InitAsync<SaveGameUserFile>(folder)).KeyExists(Default, "keep"));
			Directory.Delete(folder, true);
		}

		[Fact]
		public async Task FileOfEarlierRunKeepsNegativeKeysAndInts()
		{
			// Written by an earlier process: "gold" = int.MinValue, "a" = -42; both key hashes are negative.
			string folder = NewFolder();
			string path = Path.Combine(folder, "savegame", "UserSave", "Default.bin");
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(path, Convert.FromHexString("3E00000008FAC6E2EF0E12001A0293AF9BE3FEFFFFFFFF0180808080F8FFFFFFFF01" +
				"ACD2B0A0FEFFFFFFFF01D6FFFFFFFFFFFFFFFF0122002A0032003801"));

			var saveGame = await InitAsync<SaveGameUserFile>(folder);

			// Negative values come back from a file that this process never wrote.
			Assert.Equal(int.MinValue, saveGame.GetInt(Default, "gold"));
			Assert.Equal(-42, saveGame.GetInt(Default, "a"));
			Directory.Delete(folder, true);
		}

		[Fact]
		public async Task UnknownFieldsAreSkippedAndFieldZeroRefused()
		{
			// Varint f9, fixed64 f10, length-delimited f11, fixed32 f12, group f13, two-byte key f20.
			byte[] unknown = { 72, 0x96, 0x01, 81, 1, 2, 3, 4, 5, 6, 7, 8, 90, 2, 9, 9, 101, 1, 2, 3, 4, 107, 8, 1, 108, 0xA0, 0x01, 5 };
			byte[] vector = await SerializeAsync(new Vector3(1, 2, 3));
			var bytes = new byte[vector.Length + unknown.Length];
			// Offset 4 leaves room for the size prefix; the unknown fields go first, then the
			// vector's own fields without its old prefix.
			unknown.CopyTo(bytes, 4);
			Array.Copy(vector, 4, bytes, 4 + unknown.Length, vector.Length - 4);
			// The prefix is rewritten as the whole array's length, prefix included, in the
			// machine's byte order.
			BitConverter.TryWriteBytes(bytes.AsSpan(0, 4), (uint)bytes.Length);

			Assert.Equal(new Vector3(1, 2, 3), await default(Vector3).DeserializeStructAsync(new MemoryStream(bytes)));
			// Byte 4 is the first field key; 5 gives field number 0 (5 >> 3) with wire type 5,
			// which must be refused.
			vector[4] = 5;
			await Assert.ThrowsAsync<ProtocolBufferException>(async () => await default(Vector3).DeserializeStructAsync(new MemoryStream(vector)));
		}

		[Fact]
		public async Task ReadingPastSizePrefixIsRefused()
		{
			byte[] vector = await SerializeAsync(new Vector3(1, 2, 3));
			// Shrinking the size prefix by 3 makes the last field run past the declared end.
			vector[0] -= 3;
			await Assert.ThrowsAsync<ProtocolBufferException>(async () => await default(Vector3).DeserializeStructAsync(new MemoryStream(vector)));

			// The inner normal claims 3 bytes more than it has and runs into the plane's distance.
			var plane = new MemoryStream();
			await new Plane(Vector3.up, 5).SerializeAsync(plane);
			byte[] bytes = plane.ToArray();
			bytes[5] += 3;
			await Assert.ThrowsAsync<ProtocolBufferException>(async () => await default(Plane).DeserializeStructAsync(new MemoryStream(bytes)));

			var category = new MemoryStream();
			await new SaveGameCategoryData().SerializeAsync(category);
			bytes = category.ToArray();
			// A size prefix one byte short of the data must also throw.
			bytes[0] -= 1;
			await Assert.ThrowsAsync<ProtocolBufferException>(async () => await new SaveGameCategoryData().DeserializeAsync(new MemoryStream(bytes)));
		}

		private static async Task<byte[]> SerializeAsync(Vector3 value)
		{
			// Returns all the bytes, including the size prefix that DeserializeStructAsync reads.
			var stream = new MemoryStream();
			await value.SerializeAsync(stream);
			return stream.ToArray();
		}
	}
}
