/*
 * Contract for saving and loading text by file name, optionally numbered, and for deriving a
 * database-specific server file name.
 */
using Models;
using System.Linq;

namespace Providers
{
    public interface IQueryProvider
    {
        bool SaveText(string fileName, string dataToSave, out string errorMsg);
        bool SaveNumberedText(string fileName, int fileNum, string dataToSave, out string errorMsg);
        string LoadText(string fileName, out string errorMsg);
        string GetDatabaseServerFileName(string baseFileName, Database db);
    }
}
