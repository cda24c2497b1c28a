/*
 * On Start, passes control to GameManager's loading UI, which opens ChannelScene.
 */
using SolroVio;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Video;

public class StartManager : MonoBehaviour
{

    protected void Start()
    {
        MonoInstance<GameManager>.GetInstance().LoadUI.InitOpenLoadScene("ChannelScene");
    }
}
