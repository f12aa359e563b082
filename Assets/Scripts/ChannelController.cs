/*
 * Destroys the change tip text and the channel tag objects as soon as this component wakes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class ChannelController : MonoBehaviour
{
    public TMP_Text changeTip;
    public GameObject channelTag;
    private void Awake()
    {
        Destroy(changeTip.gameObject);
        Destroy(channelTag);
    }

}
