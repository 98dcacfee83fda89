using System.Runtime.InteropServices;

namespace MSAToolsLibrary
{
    /// <summary>
    /// One teaching name from the history, as ExtractFutureDiscussionItems hands it back; Location
    /// is the name's Class.
    /// </summary>
    [Guid("46A2DAF8-A744-4FE5-A11A-07ED1D14A201")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class DiscussionItem : IDiscussionItem
    {
        public string Name
        {
            get;
            set;
        }

        public System.DateTime Week
        {
            get;
            set;
        }

        public int Location
        {
            get;
            set;
        }
    }
}
