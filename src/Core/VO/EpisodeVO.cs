/*
 * An episode script with its lines and the garden units that appear in it. CurrentLines picks the
 * lines to play at a cursor index. The list properties gather deduplicated asset names ahead of
 * time: backgrounds from Bg lines, and chip, body and clothing paths from the units.
 */
using System.Collections.Generic;
using System.Linq;

namespace Core.VO
{
    [System.Serializable]
    public class EpisodeVO : BaseVO
    {
        public int code;
        public int unit_code;
        public int position;
        public string title;
        public List<EpisodeLineVO> lines;
        public List<GardenUnitVO> units;

        public List<EpisodeLineVO> CurrentLines(int index)
        {
            var results = new List<EpisodeLineVO>();
            // An index at or past the end yields an empty list rather than an exception.
            EpisodeLineVO line = lines.Count < index+1 ? null : lines[index];
            if (line == null)
            {
                return results;
            }
            // 単独行
            if (line.sync_label == 0)
            {
                // A zero label plays the line alone; any other label returns every line sharing it
                // across the whole script, so labels 3 at indices 4 and 5 both come back for index
                // 4.
                results.Add(line);
                return results;
            }
            // 同時行
            return lines.Where(l => l.sync_label == line.sync_label).ToList();
        }

        public List<string> BgAssetNames
        {
            get
            {
                var names = lines
                    .Where(l => l.IsBgLine)
                    .Select(l => l.BgPath).ToList();
                return names.Distinct().ToList();
            }
        }

        public List<string> ChipNames
        {
            get
            {
                // Chips use default_avatar for every unit, whatever avatar is currently worn.
                var names = units.Select(u => UnitVO.ChipPath(u.default_avatar.code)).ToList();
                return names.Distinct().ToList();
            }
        }

        public List<string> ChipBodyNames
        {
            get
            {
                // Body and clothing lists skip units whose current avatar is a default one.
                var names = units.Where(u => !u.avatar.default_flg).Select(u => u.body_path).ToList();
                return names.Distinct().ToList();
            }
        }

        public List<string> ChipClothingNames
        {
            get
            {
                var names = units.Where(u => !u.avatar.default_flg).Select(u => u.avatar.Path(u.shape_type)).ToList();
                return names.Distinct().ToList();
            }
        }
    }
}
