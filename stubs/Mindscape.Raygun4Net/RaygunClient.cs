// Stand-in for the Raygun4Net crash-reporting client, which is not served here. No crash-reporting
// service is rebuilt: each report is written as one line to standard error and sent nowhere.
using System;
using System.Collections;
using System.Collections.Generic;
using Mindscape.Raygun4Net.Messages;

namespace Mindscape.Raygun4Net
{
    public class RaygunClient
    {
        /// <summary>
        /// The API key would name the application at the service; nothing is sent, so it is unused.
        /// </summary>
        public RaygunClient(string apiKey)
        {
        }

        public string ApplicationVersion { get; set; }

        /// <summary>
        /// Writes the report: exception type and message, inner exception, tags, custom data,
        /// identifier and application version.
        /// </summary>
        public void Send(Exception exception, IList<string> tags, IDictionary userCustomData, RaygunIdentifierMessage identifier)
        {
            var data = new List<string>();
            if (userCustomData != null)
                foreach (DictionaryEntry entry in userCustomData)
                    data.Add(entry.Key + "=" + entry.Value);
            Console.Error.WriteLine("Raygun report: {0}: {1} | inner: {2} | tags: {3} | data: {4} | user: {5}{6} | version: {7}",
                exception.GetType().FullName, exception.Message,
                exception.InnerException == null ? string.Empty : exception.InnerException.GetType().FullName + ": " + exception.InnerException.Message,
                tags == null ? string.Empty : string.Join(", ", tags), string.Join(", ", data),
                identifier?.Identifier, identifier != null && identifier.IsAnonymous ? " (anonymous)" : string.Empty,
                ApplicationVersion);
        }
    }
}

namespace Mindscape.Raygun4Net.Messages
{
    public class RaygunIdentifierMessage
    {
        public RaygunIdentifierMessage(string identifier)
        {
            Identifier = identifier;
        }

        public string Identifier { get; set; }

        public bool IsAnonymous { get; set; }
    }
}
