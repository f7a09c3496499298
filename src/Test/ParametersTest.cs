/*
 * Shows five test parameters from the runtime game settings, one of each value type, in text
 * fields. It rewrites every field each frame, so a change to the settings appears on the next
 * frame without a reload. The settings object is fetched in Start, which Unity runs before the
 * first Update.
 */
using RuntimeSettings.SettingsTypes;
using TMPro;
using UnityEngine;


namespace Test
{
    public class ParametersTest : MonoBehaviour
    {
        [SerializeField] private TMP_Text _testParamInt;
        [SerializeField] private TMP_Text _testParamLong;
        [SerializeField] private TMP_Text _testParamFloat;
        [SerializeField] private TMP_Text _testParamString;
        [SerializeField] private TMP_Text _testParamBool;

        private GameSettings _settings;

        private void Start()
        {
            _settings = RuntimeSettings.Settings.GameSettings;
        }

        private void Update()
        {
            // The keys are fixed strings and must match entries defined in the game settings.
            _testParamInt.text = _settings.GetInt("testParameterInt").ToString();
            _testParamBool.text = _settings.GetBool("testParameterBool").ToString();
            _testParamFloat.text = _settings.GetFloat("testParameterFloat").ToString();
            _testParamLong.text = _settings.GetLong("testParameterLong").ToString();
            _testParamString.text = _settings.GetString("testParameterString");
        }
    }
}
