/*
 * Holds search criteria, a field name and value plus a start and end date, defaulting to empty
 * strings and DateTime.MinValue.
 */
using System;

namespace PelviTra
{ 
    public class GetDataParams
    {  
        public string SearchFieldName = ""; 
        public string SearchFieldValue = ""; 

        public DateTime SearchFieldDatetimeStart = DateTime.MinValue; 
        public DateTime SearchFieldDatetimeEnd = DateTime.MinValue;

        public GetDataParams()
        {
        }

    }
}
