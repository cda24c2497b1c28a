/*
 * Startup component that waits for GameManager to finish loading data, then picks the first scene
 * from the saved tutorial state. Start launches a MEC coroutine that calls InitData and polls the
 * initData flag once per frame. On success, SwitchScene loads the AVG, tutorial or main scene. On
 * failure, a one-button dialog shows a preset message, and its button plays a sound and quits the
 * application.
 */
using UnityEngine;
using UnityEngine.UI;
using SolroVio;
using SolroVio.Tutorial;
using MEC;
using System.Collections.Generic;

public class ChannelManager : MonoBehaviour
{
    private static UnityEngine.Events.UnityAction ol;
    
    protected void Start()
    {
        Timing.RunCoroutine(_WaitForInitData());
    }

    private void Update()
    {
    }

    /// <summary>
    /// InitData is called before polling so the flag has a chance to flip. Yielding 0 waits one
    /// frame per check, and the loop has no timeout.
    /// </summary>
    IEnumerator<float> _WaitForInitData()
    {
        MonoInstance<GameManager>.GetInstance().InitData();
        while (!MonoInstance<GameManager>.GetInstance().initData)
            yield return 0;

        if (MonoInstance<GameManager>.GetInstance().isLoadDataSuccessful)
        {
            SwitchScene();
        }
        else
        {
            // The failure text comes from SystemPreset entry 90.
            string strContent = Preset<SystemPreset>.Find(90).text;

            MonoInstance<GameManager>.GetInstance()
                .OpenDialog1Button(strContent, () =>
                {
                    Singleton<AudioController>.Instance.PlayOneShot("SE12");
                    Application.Quit();
                });
        }
    }

    /// <summary>
    /// Casts the saved tutorial state to TutorialState. Any value not matched by a case falls to
    /// default and loads MainScene.
    /// </summary>
    private void SwitchScene()
    {
        GameManager gameManager = MonoInstance<GameManager>.GetInstance();

        var state = (TutorialState)gameManager.SaveSystem.TutorialData.State;

        switch (state)
        {
            case TutorialState.Level_1:
                // Only this route passes a completion callback; it starts the opening AVG scene
                // after the load.
                gameManager.LoadUI.InitCloseLoadScene("AvgScene", () =>
                {
                    MonoInstance<GameManager>.GetInstance().LoadStartAvgScene();
                });
                break;
            // Both Level_2 states send players above level 1 to TutorialScene, while players at
            // level 1 or below go to MainScene.
            case TutorialState.Level_2_1:
            case TutorialState.Level_2_2:
                if (gameManager.SaveSystem.playerData.Level > 1)
                {
                    gameManager.LoadUI.InitCloseLoadScene("TutorialScene", null);
                }
                else
                {
                    gameManager.LoadUI.InitCloseLoadScene("MainScene", null);
                }
                break;
            case TutorialState.Level_3:
            case TutorialState.Level_4:
                gameManager.LoadUI.InitCloseLoadScene("TutorialScene", null);
                break;
            case TutorialState.Done:
            default:
                gameManager.LoadUI.InitCloseLoadScene("MainScene", null);
                break;
        }
    }
}
