/*
 * Flags for where a default exclusion applies; Midweek | Weekend gives 0x06, which is distinct
 * from All at 0x01.
 */
using System;
using System.Runtime.InteropServices;

namespace MSAToolsLibrary.PublisherEntry.DefaultExclusions
{
    [ComVisible(true)]
    [Guid("D3F5ABA9-2D12-4B98-BC54-3B8EB9724669")]
    [Flags]
    public enum DefaultExcludeMode
    {
        None    = 0x00,
        All     = 0x01,
        Midweek = 0x02,
        Weekend = 0x04
    }// enum DefaultExcludeMode
}
