// Stand-in for PaperPlaneTools' rate box and Alert: holds the counter and the adapter; shows nothing (the game's IAlertPlatformAdapter is in src/PaperPlaneTools).
using System;

namespace PaperPlaneTools
{
    public class Alert
    {
        public class Button
        {
            public Action Handler;
        }

        public Button PositiveButton;
        public Button NegativeButton;
    }

    public class RateBoxConditions
    {
        public int PostponeCooldownInSeconds;
        public int MinCustomEventsCount;
    }

    public class RateBoxSettings
    {
        public bool UseIOSReview;
    }

    public class RateBoxTextSettings
    {
        public string RejectButtonTitle;
    }

    public class RateBoxStatistics
    {
        public int CustomEventCount;
    }

    public class RateBox
    {
        public static RateBox Instance { get; } = new RateBox();

        public RateBoxStatistics Statistics { get; private set; } = new RateBoxStatistics();
        // The adapter's interface, IAlertPlatformAdapter, is the game's own (src/PaperPlaneTools), which this assembly cannot name.
        public object AlertAdapter { get; set; }

        public void Init(string rateUrl, RateBoxConditions conditions, RateBoxTextSettings textSettings, RateBoxSettings settings)
        {
        }

        public void Show()
        {
        }

        public void ForceShow()
        {
        }

        public void IncrementCustomCounter(int increment)
        {
            Statistics.CustomEventCount += increment;
        }

        public void ClearStatistics()
        {
            Statistics = new RateBoxStatistics();
        }
    }
}
