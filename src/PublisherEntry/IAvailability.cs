/*
 * COM contract for a publisher's availability: a list of unavailable dates that is read, set or
 * cleared as a whole array, plus separate midweek and weekend flags.
 */
using System;
using System.Runtime.InteropServices;

namespace MSAToolsLibrary.PublisherEntry
{
    [ComVisible(true)]
    [Guid("070589F1-99D9-4E22-87F7-C2ECD919D7B6")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IAvailability
    {

        
        void ResetDatesNotAvailableList();
        void SetDatesNotAvailable(DateTime[] listDatesNotAvailable);
        DateTime[] GetDatesNotAvailable();

        bool Midweek { get; set; }

        bool Weekend { get; set; }

    }//interface IAvailability
}//namespace PublisherEntry
