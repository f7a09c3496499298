/*
 * A serializable holder of ad keywords, defaulting to the single entry "game".
 */
using System.Collections.Generic;

namespace Admob
{
    [System.Serializable]
    public class AdmobSettingsContainer
    {
        public List<string> Keywords = new List<string>() { "game" };
    }
}
