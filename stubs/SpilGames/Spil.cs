// Stand-in for the ad, analytics and backend SDK's entry point (SpilGames): one SDK instance per
// session, made on first use.
using SpilGames.Unity.Base.Implementations;
using UnityEngine;

namespace SpilGames.Unity
{
    public static class Spil
    {
        private static SpilUnityImplementationBase _instance;

        static Spil()
        {
            Engine.Reset += () => _instance = null;
        }

        public static SpilUnityImplementationBase Instance => _instance ?? (_instance = new SpilUnityImplementationBase());
    }
}
