/*
 * Sends crash reports, user ratings and smartcard SDK errors to Raygun. Every send reuses the
 * client, tag list and station identifier that Init stores in static fields, so each report
 * carries the platform tag and the station ID, with any extra details attached as custom data.
 */
using Mindscape.Raygun4Net;
using Mindscape.Raygun4Net.Messages;
using RPL.SmartcardSDK.Public;
using System;
using System.Collections;
using System.Collections.Generic;
using WindowsClientBRARIVEL.Model;

namespace WindowsClientBRARIVEL.Services.Utils
{
    /// <summary>
    /// Static holder for the crash-reporting client; Init must run before any Send or
    /// LogUserRating, or raygunClient is null and the call throws.
    /// </summary>
    public static class RayGunLogger
    {
        static RaygunClient raygunClient;
        static IList<string> tags;
        static RaygunIdentifierMessage raygunIdentifier;
        public static void Init(string apiKey, string platform)
        {
            raygunClient = new RaygunClient(apiKey);
            raygunClient.ApplicationVersion = ConfigSettings.AppVersion;
            // A null platform falls back to the tag "Card Reader", so the list always holds
            // exactly one tag.
            tags = new List<string>() { platform ?? "Card Reader" };
            raygunIdentifier = new RaygunIdentifierMessage(ConfigSettings.StationID.ToString())
            {
                IsAnonymous = true,
            };

        }

        public static void Send(Exception e, string message = null)
        {
            // Without a message the custom-data argument stays null rather than becoming an empty
            // dictionary.
            Dictionary<string, string> dictionary = null;
            if (message != null)
            {
                dictionary = new Dictionary<string, string>();
                dictionary.Add("MessageToCaller", message);
            }
            raygunClient.Send(e, tags, dictionary, raygunIdentifier);

        }

        public static void LogUserRating(int score)
        {
            var dictionary = new Dictionary<string, int>() { { "Score", score } };
            // A rating goes through the exception channel, wrapped in a UserRatingException, with
            // the score also attached as custom data.
            raygunClient.Send(new UserRatingException(score), tags, dictionary, raygunIdentifier);
        }

        public static void Send(SmartcardClientError sdkError)
        {
            SmartcardClientException outerException = null;
            Dictionary<string, string> errorDetails = new Dictionary<string, string>();
            if (sdkError != null)
            {
                errorDetails.Add("ErrorType", sdkError.ErrorType.ToString());
                errorDetails.Add("ExceptionMessage", sdkError.Exception?.Message);

                // With an inner cause, the wrapper's message joins the error type and the SDK
                // message, and the inner cause becomes its cause. Otherwise the message is only
                // the error type, and the SDK exception itself, possibly null, is the cause.
                if (sdkError?.Exception?.InnerException != null)
                {
                    outerException = new SmartcardClientException($"{sdkError.ErrorType}: {sdkError.Exception.Message}", sdkError.Exception.InnerException);
                }
                else
                {
                    outerException = new SmartcardClientException($"{sdkError.ErrorType}", sdkError.Exception);
                }
            }
            else
            {
                // A null error is still reported, with an empty details dictionary.
                outerException = new SmartcardClientException("Smartcard Sdk Error: Error details unavailable.");
            }
            raygunClient.Send(outerException, tags, errorDetails, raygunIdentifier);
        }
    }
}
