/*
 * Drives MSAToolsLibraryClass from the command line. It sets the log path and the publisher path
 * first. The publisher list then comes either from the existing file or from the trailing
 * arguments, and it is saved and printed. The exit code is 2 for too few arguments, 1 for a failed
 * read or save, and 0 otherwise.
 */
using System;
using System.IO;
using MSAToolsLibrary;
using MSAToolsLibrary.PublisherEntry;

// Usage: ListPublishers.exe <publishers.xml> <log file> [name ...]
// Reads the publisher file when it exists, else adds the named publishers and saves them; then
// prints every publisher's name, sorted.
class Program
{
    static int Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.Error.WriteLine("usage: ListPublishers.exe <publishers.xml> <log file> [name ...]");
            return 2;
        }

        var library = new MSAToolsLibraryClass();
        library.SetLoggingPath(args[1]);
        // ReadPublisherData and SavePublisherData take no path of their own, so this call must
        // come before both.
        library.SetPathXML(args[0], out long _);

        if (File.Exists(args[0]))
        {
            if (!library.ReadPublisherData(out long count))
            {
                Console.Error.WriteLine("could not read " + args[0]);
                return 1;
            }
        }
        else
        {
            for (int i = 2; i < args.Length; i++)
            {
                library.AddPublisher(args[i], "", Gender.Male, Appointed.NotAppointed, Serving.Publisher, true, true, true, new DateTime[0]);
            }
        }

        // Runs after either branch, so a file that was just read is written back as well.
        if (!library.SavePublisherData())
        {
            Console.Error.WriteLine("could not save " + args[0]);
            return 1;
        }

        library.GetAllPublisherNames(out string[] names, true, DisplayPublisherMode.Everyone, "", -1);
        foreach (string name in names)
        {
            Console.WriteLine(name);
        }

        library.Shutdown();
        return 0;
    }
}
