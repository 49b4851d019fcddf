/*
 * Backs up and restores by copying the database file and overwriting the destination. Each copy
 * does nothing, without any notice, when its source file is missing.
 */
using NobetTakipSistemi.Helpers;
using System.IO;

namespace NobetTakipSistemi.Services
{
    public class BackupService
    {
        public static void CreateBackup(string targetPath)
        {
            string source = DatabaseHelper.Db;
            if (File.Exists(source)) File.Copy(source, targetPath, true);
        }

        public static void RestoreBackup(string sourcePath)
        {
            string target = DatabaseHelper.Db;
            if (File.Exists(sourcePath)) File.Copy(sourcePath, target, true);
        }
    }
}
