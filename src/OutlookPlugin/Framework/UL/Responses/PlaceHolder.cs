using System.Collections.Generic;

namespace OutlookPlugin.Framework.UL.Responses
{
    /// <summary>The templates of an appointment's subject (Title) and body (Summary), with %...% placeholders.</summary>
    public class PlaceHolder
    {
        public string Summary { get; set; }
        public string Title { get; set; }
    }

    /// <summary>The service's array of templates, wrapped as {"PlaceHolder": [...]}.</summary>
    public class RootObject
    {
        public List<PlaceHolder> PlaceHolder { get; set; }
    }
}
