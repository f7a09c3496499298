using SignalsFramework;
using UniRx;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// The header over the game view: the distance progress bar and the currency counters under
    /// one root, which Show and Hide switch on and off.
    /// </summary>
    public class HeaderScreen : ParentScreen
    {
        /// <summary>
        /// Hides the best-distance pointer (there is no best distance yet).
        /// </summary>
        public static readonly Signal HideBest = new Signal();

        [SerializeField] private GameObject _root;
        [SerializeField] private ProgressBar _progressBar;

        public ProgressBar ProgressBar => _progressBar;

        private void Awake()
        {
            ActiveNow = true;
            HideBest.Subscribe(x => _progressBar.HideBestValuePointer()).AddTo(this);
        }

        public override void Show()
        {
            base.Show();
            _root.SetActive(true);
        }

        public override void Hide()
        {
            base.Hide();
            _root.SetActive(false);
        }
    }
}
