// Stands in for the Java types the Android binding exposes (Java.Lang, Java.IO) that the app and the
// other stand-ins use: the exceptions Android throws, ICharSequence and java.io.File.
namespace Java.Lang
{
    public class Throwable : System.Exception
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
    }

    public class Exception : Throwable
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException() { }
        public RuntimeException(string message) : base(message) { }
    }

    public interface ICharSequence
    {
        char CharAt(int index);
        int Length();
        string ToString();
    }
}

namespace Java.IO
{
    public class IOException : Java.Lang.Exception
    {
        public IOException(string message) : base(message) { }
    }

    public class FileNotFoundException : IOException
    {
        public FileNotFoundException(string message) : base(message) { }
    }

    public class File
    {
        public File(string path)
        {
            AbsolutePath = System.IO.Path.GetFullPath(path);
        }

        public string AbsolutePath { get; }
    }
}
