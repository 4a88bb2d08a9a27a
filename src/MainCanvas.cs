/*
 * Holds the gameplay popup, which DataSaveManager reaches through Singleton<MainCanvas>.
 */
using UnityEngine;

public class MainCanvas : MonoBehaviour
{
    public PopupGameplay popupGameplay;
}
