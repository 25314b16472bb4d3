/*
 * Event payload for a generation run: produced item and copy-name pairs, an error message, a URL,
 * a result and the language provider.
 */
using System;

namespace Common
{
    public class FileData
    {
        public string itemName;
        public string fileNameCopy;
    }
    public class EventGeneration : EventArgs
    {
        public FileData[] Files;
        public string ErrorMsg;
        public string Url;
        public ResultEnum Result;
        public ILanguageProvider LangProvider;
    }
}
