/*
 * Resolves the save directory and maps each category to a .bin file under it, supplying the read
 * and write streams that SaveGameStream uses. InitAsync must set the path before calling the base,
 * because the base loads every category through GetReadStream. The two subclasses differ only in
 * the subfolder they use.
 */
using Cysharp.Threading.Tasks;
using LoG.Core.Injection;
using System.IO;
using UnityEngine;

namespace LoG
{
    public abstract class SaveGameFile : SaveGameStream
    {
        [InjectField] private CommandLine _commandLine;

        protected string _persistentDataPath;

        public override async UniTask InitAsync()
        {
            _persistentDataPath = Application.persistentDataPath;

            // A "-working" argument replaces the platform path only if that directory can be
            // created; any failure is swallowed and the default path is kept.
            if (_commandLine.TryGetValueString("-working", out var workingDir))
            {
                try
                {
                    Directory.CreateDirectory(workingDir);
                    _persistentDataPath = workingDir;
                }
                catch (System.Exception) { }
            }
            
            _persistentDataPath = Path.Combine(_persistentDataPath, "savegame");
            await base.InitAsync();
        }
        
        protected override Stream GetReadStream(SaveGameCategory category)
        {
            string path = GetSaveDataPath(category);
            // A missing file yields null, which the loader treats as no saved data.
            return File.Exists(path) ? File.OpenRead(path) : null;
        }

        protected override Stream GetWriteStream(SaveGameCategory category)
        {
            string path = GetSaveDataPath(category);
            {
                string dirPath = Path.GetDirectoryName(path);
                if (!Directory.Exists(dirPath))
                    Directory.CreateDirectory(dirPath);
            }
            // File.Create truncates an existing file, so the previous save is replaced.
            return File.Create(path);
        }

        protected abstract string GetSaveDataPath(SaveGameCategory category);
    }
    
    public class SaveGameLocalMachineFile : SaveGameFile
    {
        protected override string GetSaveDataPath(SaveGameCategory category)
        {
            return Path.Combine(_persistentDataPath, "LocalMachineSave", $"{category}.bin");
        }
    }

    public class SaveGameUserFile: SaveGameFile
    {
        protected override string GetSaveDataPath(SaveGameCategory category)
        {
            return Path.Combine(_persistentDataPath, "UserSave", $"{category}.bin");
        }
    }
}
