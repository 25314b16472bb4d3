/*
 * Event payload carrying a validation request and its outcome: selected index, file names, error
 * message, result and language provider.
 */
using System;


namespace Common
{   
    public class EventValidaton : EventArgs
    {
        public int SelIndex;
        public System.Collections.Generic.IEnumerable<string> Files;
        public string ErrorMsg;
        public ResultEnum Result;
        public ILanguageProvider LangProvider;
    }
}
