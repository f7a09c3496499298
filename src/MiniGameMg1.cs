/*
 * Runs a drop mini-game. A ball swings left and right at the top until the player taps, then falls
 * under physics; once it settles below a height threshold, the zone containing it sets the reward
 * passed to DailyRewardManager.NewRewardAvailable. Every mode change goes through SetState, which
 * places the ball, toggles kinematic physics and the tap zone, and checks results on Finish.
 * Update only acts while the component is enabled, which the play and quit entry points switch
 * along with the view and the main GUI canvas. The most recently awakened instance is exposed
 * through the static Instance.
 */
using System;
using System.Collections.Generic;
using Admob;
using DailyReward;
using DG.Tweening;
using MiniGame.Scripts;
using PlayerControl;
using RuntimeSettings;
using RuntimeSettings.RemoteAdapter;
using SpilGames.Unity.Base.Implementations.Tracking;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class MiniGameMg1 : MonoBehaviour
{
    public enum Mode
    {
        Start,
        ReadyToPlay,
        Running,
        Finish,
        Undefined
    }

    [SerializeField] private GameObject ball;
    [SerializeField] private float limitMinX; //самое левое положение шарика
    [SerializeField] private float limitMaxX; //самое правое положение шарика
    [SerializeField] private float MovingSpeed; //скорость горизонтального перемещения шарика шарика
    [SerializeField] private Rigidbody2D ballBody;
    [SerializeField] private List<ZoneDrop> zones;

    /// <summary>
    /// Compared against the ball's local y position, not its world position.
    /// </summary>
    [SerializeField] private float detectStopY = -7f; //высота от которой засекать остановку шарика

    [SerializeField] private GameObject rootView;
    [SerializeField] private GameObject _tapZone;

    /// <summary>
    /// Holds the reward value of the winning zone, not an index; it is not reset between rounds, so
    /// if no zone contains the ball the previous value remains.
    /// </summary>
    private long lastWinZone; //последняя выигранная зона
    public long LastWinZone => lastWinZone;

    private Mode mode = Mode.Undefined;

    static MiniGameMg1 _instance;

    public static MiniGameMg1 Instance => _instance;

    public Mode CurrentMode => mode;

    private Vector3 ballInitPos;
    private int dir = 1;

    void Awake()
    {
        _instance = this;
        // Stays disabled so Update does nothing until ClickOnPlay or ClickOnPlayTimePopUp enables
        // it.
        enabled = false;
        // mode already starts as Undefined, so this call returns early, which is why the view is
        // hidden explicitly on the next line.
        SetState(Mode.Undefined);
        rootView.SetActive(false);
        // Replaces any inspector-assigned body with the ball's own Rigidbody2D.
        ballBody = ball.GetComponent<Rigidbody2D>();
        ballBody.isKinematic = true;
        ballInitPos = ball.transform.position;
    }

    void Update()
    {
        switch (mode)
        {
            // Start and ReadyToPlay both swing the ball, but only ReadyToPlay accepts taps.
            case Mode.Start:
                MovingBall(); //двиигаем шарик распинаем вправо-влево
                break;
            case Mode.ReadyToPlay:
                MovingBall(); //двиигаем шарик распинаем вправо-влево
                break;
            case Mode.Running:
                if (ball.transform.localPosition.y < detectStopY) //контроллируем что шарик пролетает заведомо нижнюю точку вылета
                {
                    // The round ends only when the ball is below the threshold and almost still,
                    // so a ball bouncing low does not end the game early.
                    if (ballBody.velocity.magnitude < 0.005f) //если шарик зашёл ниже нужного уровня и скорость упала до <0.005 остановили игру
                    {
                        SetState(Mode.Finish);
                    }
                }

                break;
        }
    }

    public void TapClick()
    {
        if (mode == Mode.ReadyToPlay)
        {
            SFX.ButtonClick();
            BallDropAction();
        }
    }

    public void SetState(Mode newMode)
    {
        // Re-entering the current mode does nothing, so the ball is not reset in the middle of a
        // state.
        if (newMode == mode) return;
        switch (newMode)
        {
            case Mode.Start:
                // Both the body and the transform are moved so physics and rendering agree;
                // kinematic mode keeps gravity off while waiting.
                ballBody.position = ballInitPos;
                ball.transform.position = ballInitPos;
                ballBody.isKinematic = true;
                break;
            case Mode.ReadyToPlay:
                ballBody.position = ballInitPos;
                ball.transform.position = ballInitPos;
                ballBody.isKinematic = true;
                _tapZone.SetActive(true);
                break;
            case Mode.Running:
                ballBody.isKinematic = false;
                break;
            case Mode.Finish:
                _tapZone.SetActive(false);
                // The ball is put to sleep before CheckResults reads its position, and the reward
                // is announced only afterwards.
                ballBody.Sleep();
                CheckResults();
                DailyRewardManager.NewRewardAvailable?.Invoke(LastWinZone);
                break;
            case Mode.Undefined:
                _tapZone.SetActive(false);
                rootView.SetActive(false);
                enabled = false;
                break;
        }

        // The mode is assigned after the switch, so code called from the cases still sees the
        // previous mode.
        mode = newMode;
    }

    private void MovingBall()
    {
        var pos = ball.transform.position; //взяли текущую позицию шарика
        pos.x += dir * MovingSpeed * Time.deltaTime; //двиигаем шарик распинаем вправо-влево
        // Example: with limitMaxX = 2, a step that reaches x = 2.1 is clamped to 2 and the
        // direction flips to left.
        if ((dir > 0) && (pos.x > limitMaxX))
        {
            pos.x = limitMaxX;
            dir *= -1;
        }

        if ((dir < 0) && (pos.x < limitMinX))
        {
            pos.x = limitMinX;
            dir *= -1;
        }

        ball.transform.position = pos;
        // Writing the body as well keeps the kinematic ball from snapping back to its old physics
        // position.
        ballBody.position = pos;
    }

    //осоыбытие Дропнуть мяч в слот
    public void BallDropAction()
    {
        if (mode != Mode.ReadyToPlay) return;
        SetState(Mode.Running);
    }

    public void Show()
    {
        rootView.SetActive(true);
        GUIManager.Instance.ToggleCanvas(false);
    }

    public void Hide()
    {
        rootView.SetActive(false);
        GUIManager.Instance.ToggleCanvas(true);
    }

    public void ClickOnPlayTimePopUp()
    {
        Show();
        SetState(Mode.Start);

        // Enabled after entering Start, so Update swings the ball from the next frame on.
        enabled = true;
    }

    public void QuitTheGame()
    {
        SetState(Mode.Undefined);
        enabled = false;
        Hide();
    }

    public void ClickOnPlay()
    {
        enabled = true;

        SetState(Mode.ReadyToPlay);
        Show();
    }

    //Определение в какую зону попал шарик - её награда записывается как выигрыш
    private void CheckResults()
    {
        // The first zone in list order whose BoxCollider2D contains the ball's position wins, so
        // every zone needs a BoxCollider2D.
        foreach (var z in zones)
        {
            var bcollider = z.GetComponent<BoxCollider2D>();
            if (bcollider.OverlapPoint(ball.transform.position))
            {
                lastWinZone = z.BaseReward; //получить последнюю выигранную зону через геттер
                break; //вышли из цикла если попали 
            }
        }
    }
}
