using System.Runtime.InteropServices;

namespace MSAToolsLibrary
{
    /// <summary>
    /// One student assignment from the history, as ExtractFutureStudentHistory hands it back.
    /// </summary>
    [Guid("20E6D4C2-29EB-4415-9A4F-D32C22400BB2")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class StudentItem : IStudentItem
    {
        public string Type
        {
            get;
            set;
        }

        public System.DateTime Week
        {
            get;
            set;
        }

        public int Study
        {
            get;
            set;
        }
    }
}
