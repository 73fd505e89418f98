/*
 * Lobby scene that shows its lobby window while the scene component is enabled and hides it when
 * disabled.
 */
using GameFramework;
using GameFramework.DataInfo;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Zensator.DreamMagicBattle
{
    public class FmScene_Lobby : JScene
    {
        public GameObject Window_Lobby;

        public override void OnEnable()
        {
            base.OnEnable();

            Window_Lobby?.SetActive(true);
        }

        public override void OnDisable()
        {
            base.OnDisable();

            // The explicit comparison uses Unity's overloaded null check, which also treats a
            // destroyed window as null.
            if(null != Window_Lobby)
            {
                Window_Lobby.SetActive(false);
            }
        }

    }

}
