// Stand-in for the SpriteStudio 5 Player for Unity: no animation data is loaded, so nothing plays; every animation reports not playing.
using System.Collections.Generic;
using UnityEngine;

public class Script_SpriteStudio_ManagerDraw : MonoBehaviour
{
}

public class Script_SpriteStudio_DataAnimation
{
    public class Animation
    {
        public string Name;
    }

    public List<Animation> ListDataAnimation = new List<Animation>();
}

public class Script_SpriteStudio_Root : MonoBehaviour
{
    public enum PlayStyle
    {
        NO_CHANGE
    }

    // Called when a play ends; as nothing plays, it is only held.
    public System.Func<Script_SpriteStudio_Root, GameObject, bool> FunctionPlayEnd;

    public Script_SpriteStudio_DataAnimation DataAnimation = new Script_SpriteStudio_DataAnimation();

    public bool StatusIsPlaying
    {
        get { return false; }
    }

    public int IndexGetAnimation(string name)
    {
        return -1;
    }

    public bool AnimationPlay(int index = -1, int timesPlay = -1, int frameInitial = -1, float rateTime = 0f, PlayStyle style = PlayStyle.NO_CHANGE)
    {
        return false;
    }

    public void AnimationStop()
    {
    }

    public bool AnimationCheckPlay()
    {
        return false;
    }

    public bool TextureChangeTableMaterial(int index, Texture texture)
    {
        return false;
    }

    public int CountGetTextureTableMaterial()
    {
        return 0;
    }
}
