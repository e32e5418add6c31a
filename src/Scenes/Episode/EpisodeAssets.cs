/*
 * Holds the sprites for episode emotes and speech bubbles, assigned in the inspector, and serves
 * them by string name. Init copies the fields into three lookup tables whose keys match the field
 * names. The Find methods read those tables and, for an unknown name, log an error and return a
 * fixed fallback sprite instead of null. Init must run before any Find call, since the tables are
 * null until then.
 */
using Core;
using System.Collections.Generic;
using UnityEngine;

namespace Scenes.Episode
{
  public class EpisodeAssets : BaseScript
  {
    /// <summary>
    /// Backgrounds drawn behind an emote, looked up by FindEmoteBg under the keys normal, think and
    /// cloud.
    /// </summary>
    [SerializeField] public Sprite emote_bg_normal;
    [SerializeField] public Sprite emote_bg_think;
    [SerializeField] public Sprite emote_bg_cloud;
    /// <summary>
    /// Emote sprites, looked up by FindEmote under their own field names.
    /// </summary>
    [SerializeField] public Sprite anger_01;
    [SerializeField] public Sprite anger_02;
    [SerializeField] public Sprite fun_01;
    [SerializeField] public Sprite fun_02;
    [SerializeField] public Sprite fun_03;
    [SerializeField] public Sprite fun_04;
    [SerializeField] public Sprite fun_05;
    [SerializeField] public Sprite fun_06;
    [SerializeField] public Sprite love_01;
    [SerializeField] public Sprite love_02;
    [SerializeField] public Sprite love_03;
    [SerializeField] public Sprite misc_batsu;
    [SerializeField] public Sprite misc_connect;
    [SerializeField] public Sprite misc_maru;
    [SerializeField] public Sprite misc_money;
    [SerializeField] public Sprite normal_01;
    [SerializeField] public Sprite normal_02;
    [SerializeField] public Sprite normal_03;
    [SerializeField] public Sprite notice_01;
    [SerializeField] public Sprite question_01;
    [SerializeField] public Sprite question_02;
    [SerializeField] public Sprite question_03;
    [SerializeField] public Sprite question_04;
    [SerializeField] public Sprite sad_01;
    [SerializeField] public Sprite sad_02;
    [SerializeField] public Sprite sad_03;
    [SerializeField] public Sprite sleep_01;
    [SerializeField] public Sprite sleep_02;
    [SerializeField] public Sprite star_01;
    [SerializeField] public Sprite star_02;
    [SerializeField] public Sprite star_03;
    [SerializeField] public Sprite star_04;
    [SerializeField] public Sprite star_05;
    [SerializeField] public Sprite surprise_01;
    [SerializeField] public Sprite surprise_02;
    [SerializeField] public Sprite surprise_03;
    /// <summary>
    /// Speech bubble backgrounds, looked up by FindSerifBg under normal and surprise.
    /// </summary>
    [SerializeField] public Sprite serif_bg_normal;
    [SerializeField] public Sprite serif_bg_surprise;

    /// <summary>
    /// Filled by Init with the sprite each field held at that moment, so reassigning a field after
    /// Init does not change its table entry.
    /// </summary>
    Dictionary<string, Sprite> emoteBgs;
    Dictionary<string, Sprite> emotes;
    Dictionary<string, Sprite> serifBgs;

    /// <summary>
    /// Builds fresh tables on each call, replacing any previous ones.
    /// </summary>
    public void Init()
    {
      this.emoteBgs = new Dictionary<string, Sprite>()
      {
        { "normal", emote_bg_normal },
        { "think",  emote_bg_think  },
        { "cloud",  emote_bg_cloud  }
      };

      // Keys are spelled exactly as the fields, e.g. "fun_03" maps to fun_03; a name not listed
      // here gets the fallback in FindEmote.
      this.emotes = new Dictionary<string, Sprite>()
      {
        { "anger_01"   , anger_01    },
        { "anger_02"   , anger_02    },
        { "fun_01"     , fun_01      },
        { "fun_02"     , fun_02      },
        { "fun_03"     , fun_03      },
        { "fun_04"     , fun_04      },
        { "fun_05"     , fun_05      },
        { "fun_06"     , fun_06      },
        { "love_01"    , love_01     },
        { "love_02"    , love_02     },
        { "love_03"    , love_03     },
        { "misc_batsu" , misc_batsu  },
        { "misc_connect", misc_connect },
        { "misc_maru"  , misc_maru   },
        { "misc_money" , misc_money  },
        { "normal_01"  , normal_01   },
        { "normal_02"  , normal_02   },
        { "normal_03"  , normal_03   },
        { "notice_01"  , notice_01   },
        { "question_01", question_01 },
        { "question_02", question_02 },
        { "question_03", question_03 },
        { "question_04", question_04 },
        { "sad_01"     , sad_01      },
        { "sad_02"     , sad_02      },
        { "sad_03"     , sad_03      },
        { "sleep_01"   , sleep_01    },
        { "sleep_02"   , sleep_02    },
        { "star_01"    , star_01     },
        { "star_02"    , star_02     },
        { "star_03"    , star_03     },
        { "star_04"    , star_04     },
        { "star_05"    , star_05     },
        { "surprise_01", surprise_01 },
        { "surprise_02", surprise_02 },
        { "surprise_03", surprise_03 },
      };

      this.serifBgs = new Dictionary<string, Sprite>()
      {
        { "normal"  , serif_bg_normal   },
        { "surprise", serif_bg_surprise }
      };
    }

    public override void Dispose()
    {
      // The null checks let Dispose run before Init; only the emote background and emote tables
      // are emptied here.
      if (emoteBgs != null)
        emoteBgs.Clear();

      if (emotes != null)
        emotes.Clear();

      base.Dispose();
    }

    /// <summary>
    /// エモーションの背景スプライトを探す
    /// </summary>
    /// <returns>The emote bg.</returns>
    /// <param name="name">バックグラウンド名(normal/think/cloud)</param>
    public Sprite FindEmoteBg(string name)
    {
      Sprite bg;
      // TryGetValue keeps a missing name from throwing, though a null name still throws
      // ArgumentNullException.
      if (emoteBgs.TryGetValue(name, out bg))
        return bg;

      Debug.LogError("EpisodeEmotion.FindEmoteBg, bg == null, name:" + name);
      // Fallback, e.g. FindEmoteBg("storm") logs and returns the normal emote background.
      return emote_bg_normal;
    }

    /// <summary>
    /// エモーションのスプライトを探す
    /// </summary>
    /// <returns>The emote.</returns>
    /// <param name="name">エモーション名</param>
    public Sprite FindEmote(string name)
    {
      Sprite emote;
      if (emotes.TryGetValue(name, out emote))
        return emote;

      Debug.LogError("EpisodeEmote.FindEmote, emote == null, name:" + name);
      // Fallback for unknown emotes, e.g. FindEmote("fun_07") logs and returns star_01.
      return star_01;
    }

    /// <summary>
    /// セリフの背景スプライトを探す
    /// </summary>
    /// <returns>The serif bg.</returns>
    /// <param name="name">バックグラウンド名(normal/surprise)</param>
    public Sprite FindSerifBg(string name)
    {
      Sprite bg;
      if (serifBgs.TryGetValue(name, out bg))
        return bg;

      Debug.LogError("EpisodeEmotion.FindSerifBg, bg == null, name:" + name);
      // An unknown name such as "angry" logs and gets the normal speech bubble.
      return serif_bg_normal;
    }
  }
}
