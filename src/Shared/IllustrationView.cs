using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Core.VO;
using Jalriren.Cri;

namespace Shared
{
    /// <summary>
    /// Added at run time to a character illustration prefab. The character is drawn on the Image
    /// "Face"; each expression is a child of Face in FaceType order and is shown over it (None shows
    /// none). Alpha and colour apply to every Image of the prefab.
    /// </summary>
    public class IllustrationView : MonoBehaviour
    {
        /// <summary>
        /// The server sends the expression as a number.
        /// </summary>
        public enum FaceType
        {
            None,
        }

        /// <summary>
        /// The drawn sprite and where Face sits inside the prefab.
        /// </summary>
        public class Info
        {
            public Sprite sprite;
            public Vector2 offset;
            public Vector2 scale;
        }

        private Image face;
        private List<Image> images;
        private float colorValue = 1f;
        private List<HomeVoiceVO> homeVoices;

        public IllustrationView Init()
        {
            face = gameObject.FindDeep<Image>("Face", true);
            images = GetComponentsInChildren<Image>(true).ToList();
            return this;
        }

        public IllustrationView ShowFace(FaceType faceType)
        {
            ChangeFace(faceType);
            return this;
        }

        public void ShowHome()
        {
            ChangeFace(FaceType.None);
        }

        public void ShowStory(FaceType faceType)
        {
            ChangeFace(faceType);
        }

        public void ShowCenter(FaceType faceType)
        {
            ChangeFace(faceType);
        }

        public void ShowCatalog(FaceType faceType)
        {
            ChangeFace(faceType);
        }

        public Info GetInfo()
        {
            var position = face.transform.localPosition;
            var scale = face.transform.localScale;
            return new Info
            {
                sprite = face.sprite,
                offset = new Vector2(position.x, position.y),
                scale = new Vector2(scale.x, scale.y),
            };
        }

        public void ChangeFace(FaceType faceType)
        {
            if (face == null)
            {
                return;
            }
            var index = 0;
            foreach (Transform child in face.transform)
            {
                child.gameObject.SetActive(index == (int)faceType - 1);
                index++;
            }
        }

        public void ChangeAlpha(float alpha)
        {
            foreach (var image in images)
            {
                var color = image.color;
                color.a = alpha;
                image.color = color;
            }
        }

        /// <summary>
        /// 0 draws the character black, 1 in its own colours; alpha is kept.
        /// </summary>
        public void ChangeColor(float value)
        {
            colorValue = value;
            foreach (var image in images)
            {
                var color = image.color;
                color.r = value;
                color.g = value;
                color.b = value;
                image.color = color;
            }
        }

        public bool IsBlack()
        {
            return colorValue == 0f;
        }

        /// <summary>
        /// Plays the greeting (is_first_play) meant for the current hour, then the lines it leads
        /// to through next_code.
        /// </summary>
        public void SetNpcVoice(List<HomeVoiceVO> voices)
        {
            homeVoices = voices;
            var hour = DateTime.Now.Hour;
            PlayHomeVoice(voices.FirstOrDefault(v => v.is_first_play && IsPlayHour(v, hour)));
        }

        public void PlayBattleResultVoice(BattleResultVoiceVO vo)
        {
            ChangeFace(vo.face_code);
            GetVoiceHandler().PlayVoice(vo.npc_voice_path, vo.cue_id);
        }

        private void PlayHomeVoice(HomeVoiceVO vo)
        {
            if (vo == null)
            {
                return;
            }
            ChangeFace(vo.face_code);
            GetVoiceHandler().PlayVoice(vo.npc_voice_path, 0, () =>
            {
                PlayHomeVoice(homeVoices.FirstOrDefault(v => v.code == vo.next_code));
            });
        }

        /// <summary>
        /// The end hour is not included; a start after the end runs over midnight, and equal hours
        /// mean the whole day.
        /// </summary>
        private static bool IsPlayHour(HomeVoiceVO vo, int hour)
        {
            var start = vo.start_hour_to_play;
            var end = vo.end_hour_to_play;
            if (start == end)
            {
                return true;
            }
            if (start < end)
            {
                return start <= hour && hour < end;
            }
            return start <= hour || hour < end;
        }

        private CriVoiceHandler GetVoiceHandler()
        {
            var handler = GetComponent<CriVoiceHandler>();
            if (handler == null)
            {
                handler = gameObject.AddComponent<CriVoiceHandler>();
            }
            return handler;
        }
    }
}
