/*
 * Adds ruby (readings or emphasis dots) above words in a UI Text. Init strips markers of the form
 * [base/ruby] from a string, records the index range of each marker's base characters in the
 * stripped string, and returns that string for the caller to put in the Text. PlaceRuby then lays
 * the text out and spawns one prefab label centred over each range. Init destroys labels from
 * earlier calls and must run before PlaceRuby, which needs the RectTransform that Init caches.
 */
using System.Collections.Generic;
using System.Linq;
using Core;
using UnityEngine;
using UnityEngine.UI;

namespace Shared
{
    public class RubyData
    {
        /// <summary>
        /// start and end are inclusive character indices of the base text in the stripped string.
        /// </summary>
        public int start;
        public int end;
        public string ruby;
        public string dataName;
        public bool em;

        public RubyData(int start, int end, string ruby)
        {
            this.start = start;
            this.end = end;
            this.ruby = ruby;
            // Name given to the spawned label, which PlaceRuby uses to skip ranges already drawn.
            // For start 1, end 2 and ruby かんじ, it is 12かんじ.
            this.dataName = this.start.ToString() + this.end + this.ruby;
            // A ruby made only of ・ characters, or an empty one, counts as emphasis dots.
            this.em = ruby.Count(s => s != '・') == 0;
        }
    }

    public class Ruby : BaseScript
    {
        // ルビプレファブ
        [SerializeField]
        private GameObject rubyPrefab;

        private int num;

        // ルビデータ
        private List<RubyData> rubyData = new List<RubyData>();

        // ルビオブジェクト
        private List<GameObject> rubys = new List<GameObject>();

        // RectTransform
        private RectTransform rect;

        public string Init(string text)
        {
            rubyData = new List<RubyData>();

            foreach (GameObject ruby in rubys)
            {
                Destroy(ruby);
            }
            rubys = new List<GameObject>();

            num = 0;
            rect = gameObject.GetComponent<RectTransform>();

            return GenerateData(text);
        }

        /// <summary>
        /// ルビ情報作成
        /// </summary>
        public string GenerateData(string text)
        {
            // Works on the first [ and the first ]. Each call strips one marker and recurses until
            // none is left, so for markers written in order, indices recorded earlier still hold
            // in the final string.
            int startIndex = text.IndexOf('[');
            int slashIndex = text.IndexOf(@"/", startIndex + 1);
            int endIndex   = text.IndexOf(']');
            if( startIndex == -1 || slashIndex == -1 || endIndex == -1 ) return text;

            // Here ruby holds the base text before the slash, and serifRuby holds the reading
            // after it.
            string serif      = text.Substring(0, startIndex);
            string ruby       = text.Substring(startIndex + 1, slashIndex - startIndex - 1);
            string serifRuby  = text.Substring(slashIndex + 1, endIndex - slashIndex - 1);
            string serifAfter = text.Substring(endIndex + 1);

            // Tracing a[漢字/かんじ]b: start is 1, slash is 4 and end is 8. The base 漢字 sits at indices
            // 1 to 2 of a漢字b, and slashIndex - 2 gives that last index.
            RubyData data = new RubyData(startIndex, slashIndex - 2 , serifRuby);
            rubyData.Add(data);
            num++;
            return GenerateData(serif + ruby + serifAfter);
        }

        /// <summary>
        /// ルビ配置
        /// </summary>
        public void PlaceRuby(Text text)
        {
            TextGenerator textGen = new TextGenerator();
            var textChars = text.text.ToCharArray();
            // Lays the text out with the Text's own settings at this object's size, so cursor
            // positions match what the Text draws.
            TextGenerationSettings generationSettings = text.GetGenerationSettings(rect.sizeDelta);

            textGen.Populate(text.text, generationSettings);
            var chars_ = textGen.GetCharactersArray();
            // Generator positions are scaled. Dividing by the scale factor brings them back to
            // local units.
            float ssc = generationSettings.scaleFactor;

            foreach (RubyData ruby in rubyData)
            {
                // 範囲外判定
                if (textChars.Count() < ruby.start ) continue;
                if (textChars.Count() < ruby.end ) continue;

                // 既に表示されいるか判定
                if (rubys.Count(r => r.name == ruby.dataName) > 0) continue;

                Vector2 start = chars_[ruby.start].cursorPos;
                Vector2 end = chars_[ruby.end].cursorPos;

                // Adding the first character's width moves end from the left edge of the last base
                // character toward its right edge.
                end.x += chars_[0].charWidth;

                float posX1 = start.x / ssc;
                float posX2 = end.x / ssc;
                // The label is centred between the two edges. For edges at 10 and 50, it sits at
                // 30.
                float posX  = posX1 + ((posX2 - posX1) / 2);

                // Emphasis dots sit 5 units above the start character's cursor, and readings sit
                // 10 units above.
                float posY = start.y / ssc + (ruby.em ? 5f : 10f);

                GameObject rubyObj = Instantiate(rubyPrefab);
                RectTransform rubyRect = rubyObj.GetComponent<RectTransform>();
                Text rubyText = rubyObj.GetComponent<Text>();

                rubyObj.name = ruby.dataName;
                rubyObj.transform.SetParent(this.transform);
                rubyText.text = ruby.ruby;
                // Readings use 60% of the text size, so 30 becomes 18. Emphasis dots keep the full
                // size in bold.
                rubyText.fontSize = ruby.em ? text.fontSize : (int)(text.fontSize * 0.6f);
                rubyText.fontStyle= ruby.em ? FontStyle.Bold : FontStyle.Normal;
                rubyRect.localScale = new Vector3(1f, 1f, 1f);
                rubyRect.localPosition = new Vector3(posX, posY, 0);

                rubys.Add(rubyObj);
            }
        }
    }
}
