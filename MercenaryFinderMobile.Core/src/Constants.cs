/*
 * Fixed choice lists for the frequency and resolution pickers, plus the backend address and token.
 */
using System.Collections.Generic;
using MercenaryFinderMobile.Core.Model;

namespace MercenaryFinderMobile.Core
{
    public class Constants
    {
        public const string DATABASE_URL = "https://database.example/";
        public const string SECURITY_TOKEN = "SECURITY_TOKEN_PLACEHOLDER";

        /// <summary>
        /// Values are milliseconds; the settings default of 500 must stay in this list, since the
        /// pickers and MainViewModel look values up here.
        /// </summary>
        public static List<RadioModel> FrequencyItems = new List<RadioModel>
        {
            new RadioModel ("200 milliseconds", 200),
            new RadioModel ("300 milliseconds", 300),
            new RadioModel ("400 milliseconds", 400),
            new RadioModel ("500 milliseconds", 500),
            new RadioModel ("800 milliseconds", 800),
            new RadioModel ("1 second", 1000)
        };

        /// <summary>
        /// Each value is a ResolutionType cast to int, and each name must read "WidthxHeight",
        /// because MainViewModel matches the device size against these names.
        /// </summary>
        public static List<RadioModel> ResolutionItems = new List<RadioModel>
        {
            new RadioModel ("720x1280", (int)ResolutionType.r720x1280),
            new RadioModel ("720x1600", (int)ResolutionType.r720x1600),
            new RadioModel ("1080x2340", (int)ResolutionType.r1080x2340),
            new RadioModel ("1812x2176", (int)ResolutionType.r1812x2176),
        };
    }
}
