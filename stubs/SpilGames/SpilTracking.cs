// Stand-in for the ad, analytics and backend SDK's tracking builders (SpilGames): an event with
// its parameters is handed to the SDK instance on Track.
using System.Collections.Generic;

namespace SpilGames.Unity.Base.Implementations.Tracking
{
    public static class SpilTracking
    {
        public static BaseTracking CustomEvent(string eventName)
        {
            return new BaseTracking(eventName);
        }

        public static BaseTracking PlayerDies(string levelName)
        {
            return new BaseTracking("playerDies").AddCustomParameter("level", levelName);
        }
    }

    public class BaseTracking
    {
        private readonly string _name;
        private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();

        public BaseTracking(string name)
        {
            _name = name;
        }

        public BaseTracking AddCustomParameter(string key, object value)
        {
            _parameters[key] = value;
            return this;
        }

        public void Track()
        {
            Spil.Instance.SendCustomEvent(_name, _parameters);
        }
    }
}
