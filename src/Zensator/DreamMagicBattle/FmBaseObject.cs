/*
 * Gives MonoBehaviour subclasses shortcuts to the FmRoot singleton and to its lobby and main game
 * scenes.
 */
using UnityEngine;

namespace Zensator.DreamMagicBattle
{
    public class FmBaseObject : MonoBehaviour
    {
        public FmRoot Root => FmRoot.Instance;
        public FmScene_Lobby Scene_Lobby => Root.Scene_Lobby;
        public FmScene_MainGame Scene_MainGame => Root.Scene_MainGame;
    }
}
