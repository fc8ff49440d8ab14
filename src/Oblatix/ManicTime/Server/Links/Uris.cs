/*
 * Builds absolute API URLs for server resources such as timelines, environments and screenshots.
 * Each public method appends a path under "/api/" through CreateUri, which hands the path to the
 * injected UrlHelper and can add a query string of named placeholders. TimelineUpdatedActivities
 * then fills those placeholders by string replacement.
 */
using System;
using System.Linq;
using System.Xml;
using Oblatix.ManicTime.Server.Web;
using Oblatix.ManicTime.Shared;

namespace Oblatix.ManicTime.Server.Links
{
    public class Uris : IUris
    {
        private readonly UrlHelper _urlHelper;

        public Uris(UrlHelper urlHelper)
        {
            _urlHelper = urlHelper;
        }

        public string Home()
        {
            return CreateUri("");
        }

        public string Timelines()
        {
            return CreateUri("timelines");
        }

        public string Token()
        {
            return CreateUri("token");
        }

        public string Environments()
        {
            return CreateUri("environments");
        }

        public string Environment(string environmentId)
        {
            return CreateUri("environments/" + environmentId);
        }

        public string Screenshots()
        {
            return CreateUri("screenshots");
        }

        public string ScreenshotsEnvironment(string environmentId)
        {
            return CreateUri("screenshots/" + environmentId);
        }

        public string ScreenshotsByQuery(string environmentId)
        {
            return CreateUri("screenshots/" + environmentId + "/byquery");
        }

        public string Timeline(string timelineKey)
        {
            return CreateUri("timelines/" + timelineKey);
        }
        
        public string TimelineChanges(string timelineKey)
        {
            return CreateUri("timelines/" + timelineKey + "/changes");
        }

        public string TimelineActivities(string timelineKey)
        {
            return CreateUri("timelines/" + timelineKey + "/activities");
        }

        public string TimelineActivityUpdates(string timelineKey)
        {
            return CreateUri("timelines/" + timelineKey + "/activityupdates");
        }

        /// <summary>
        /// With a timestamp, the URL becomes
        /// ".../api/timelines/abc/activities?fromTime={fromTime}&amp;toTime={toTime}&amp;updatedAfterTimestamp={updatedAfterTimestamp}",
        /// and each placeholder is replaced by its value. With a null timestamp, the plain
        /// activities URL has no placeholders, so the Replace calls change nothing and the time
        /// range is left out.
        /// </summary>
        public string TimelineUpdatedActivities(string timelineKey, DateTime fromTime, DateTime toTime, RandomSequence updatedAfterTimestamp)
        {
            string result = updatedAfterTimestamp == null ? 
                                TimelineActivities(timelineKey) : 
                                CreateUri("timelines/" + timelineKey + "/activities", "fromTime", "toTime", "updatedAfterTimestamp");

            // Times are written in XML dateTime form with no time zone conversion and no offset.
            return result
                .Replace("{fromTime}", XmlConvert.ToString(fromTime, XmlDateTimeSerializationMode.Unspecified))
                .Replace("{toTime}", XmlConvert.ToString(toTime, XmlDateTimeSerializationMode.Unspecified))
                .Replace("{updatedAfterTimestamp}", updatedAfterTimestamp?.Format() ?? "");
        }

        public string TimelineProperties(string timelineKey)
        {
            return CreateUri("timelines/" + timelineKey + "/properties");
        }

        public string TagCombinationList()
        {
            return CreateUri("tagcombinationlist");
        }

        public string ClientState()
        {
            return CreateUri("clientState");
        }

        public string ClientSettings()
        {
            return CreateUri("clientSettings");
        }

        /// <summary>
        /// Home passes an empty path and so gets the "/api/" root. Any query string is added after
        /// the helper has built the absolute URL.
        /// </summary>
        private string CreateUri(string uri, params string[] parameters)
        {
            return _urlHelper.GetAbsoluteUrl("/api/" + uri) + CreateParameters(parameters);
        }

        /// <summary>
        /// Each name becomes "name={name}", because the tripled braces in the format produce
        /// literal braces. The parts are joined with "&amp;", so ["a","b"] gives
        /// "?a={a}&amp;b={b}". Null or empty input gives no query string.
        /// </summary>
        private static string CreateParameters(string[] parameterNames)
        {
            return parameterNames != null && parameterNames.Any()
                ? "?" + String.Join("&", parameterNames.Select(name => string.Format("{0}={{{0}}}", name)).ToArray())
                : string.Empty;
        }
    }
}
