// Stand-in for the outside UI Automation support library: only the members the browser control calls.
using System.Text.Json;

namespace Autodesk.AdUiaSupport
{
    /// <summary>
    /// Describes the element that an automation event is about.
    /// </summary>
    public class AutomationElementInfo
    {
        public string LocalizedControlType { get; set; }
        public string AutomationId { get; set; }
        public string Name { get; set; }
        public string Framework { get; set; }
        public bool IsEnabled { get; set; }
        public bool HasKeyboardFocus { get; set; }
    }

    /// <summary>
    /// One automation event: its id, the action that caused it and the element it is about.
    /// </summary>
    public class ElementInfoCollector
    {
        public ElementInfoCollector(int eventId, string action, AutomationElementInfo info)
        {
            EventId = eventId;
            Action = action;
            Info = info;
        }

        public int EventId { get; }
        public string Action { get; }
        public AutomationElementInfo Info { get; }
    }

    public static class ElementInfoHelper
    {
        /// <summary>
        /// Returns the collector as JSON.
        /// </summary>
        public static string SerializeAutomationElementInfo(ElementInfoCollector collector)
        {
            return JsonSerializer.Serialize(collector);
        }
    }
}
