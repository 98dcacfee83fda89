/*
 * Holds one talk part of an imported week: speaker name, theme and method.
 */
namespace MSAToolsLibrary.Importer
{
    public class MSAHistoryItemTalk
    {
        public string Name { get; set; }
        public string Theme { get; set; }
        public string Method { get; set; }
    }
}
