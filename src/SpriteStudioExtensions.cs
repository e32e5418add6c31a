/*
 * Extension methods for a sprite animation root that look up a motion by name, play it, turn its
 * parent to face the motion's direction, and set FunctionPlayEnd to replay, chain to a next
 * motion, or do nothing. A name lookup returning -1 is logged as an error, and play is still
 * attempted with that index.
 */
using UnityEngine;

public static class SpriteStudioExtensions {
	/// <summary>
	/// 文字列で再生する
	/// (DanceStudioのみ)
	/// </summary>
	public static bool PlayWithStr(this Script_SpriteStudio_Root root, string motion, int playTimes = 0) {
		var motionIndex = root.IndexGetAnimation(motion);
		if (motionIndex == -1) Debug.LogError ($"AnimationPlay, result = false, motion:{motion}");
		var result = root.AnimationPlay (motionIndex, playTimes);
		// Unlike Play, playTimes is passed through unchanged, the parent is always set to the left
		// angle, and any earlier callback is cleared.
		root.transform.parent.localEulerAngles = Core.UnitMotion.leftAngle;
		root.FunctionPlayEnd = null;
		return result;
	}
	
	public static bool Play(this Script_SpriteStudio_Root root, Core.UnitMotion motion, int playTimes = 0, bool rotate = true) {
		var motionIndex = root.IndexGetAnimation (motion.name);
		if (motionIndex == -1) Debug.LogError ($"AnimationPlay, result = false, motion:{motion}");
		// A playTimes of 0 plays once here, and the callback set below replays it each time it
		// ends, so it repeats indefinitely. A positive count plays that many times and clears the
		// callback.
		var result = root.AnimationPlay (motionIndex, playTimes == 0 ? 1 : playTimes);
		if (rotate) {
			if (motion.dir == Core.MotionDir.Left) {
				root.transform.parent.localEulerAngles = Core.UnitMotion.leftAngle;
			} else {
				root.transform.parent.localEulerAngles = Core.UnitMotion.rightAngle;
			}
		}
		if (playTimes == 0) {
			root.FunctionPlayEnd = (r, o) => {
				return r.AnimationPlay(-1, 1); //再度実行
			};
		} else {
			root.FunctionPlayEnd = null;
		}
		return result;
	}
	
	public static bool PlayForEpisode(this Script_SpriteStudio_Root root, Core.UnitMotion motion, int playTimes = 0, Core.UnitMotion nextMotion = null) {
		var motionIndex = root.IndexGetAnimation (motion.name);
		if (motionIndex == -1) Debug.LogError ($"AnimationPlay, result = false, motion:{motion}");
		var result = root.AnimationPlay (motionIndex, playTimes == 0 ? 1 : playTimes);

        // Direction here comes from the sign of the parent's x scale, not its rotation. Left
        // forces x positive and Right forces it negative; for example, x = -2 becomes 2 for Left
        // and stays -2 for Right.
        var scale = root.transform.parent.localScale;
        float newScaleX;
        if (motion.dir == Core.MotionDir.Left) {
            newScaleX = scale.x > 0 ? scale.x : scale.x * -1;
            root.transform.parent.localScale = new Vector3(newScaleX, scale.y, scale.z);
        } else {
            newScaleX = scale.x > 0 ? scale.x * -1 : scale.x;
            root.transform.parent.localScale = new Vector3(newScaleX, scale.y, scale.z);
        }
		
		if (playTimes == 0) {
			root.FunctionPlayEnd = (r, o) => {
				return r.AnimationPlay(-1, 1); //再度実行
			};
		} else if (nextMotion == null) {
			root.FunctionPlayEnd = null;
		} else {
			root.FunctionPlayEnd = (r, o) => {
				return r.PlayForEpisode(nextMotion, 1);
			};
		}
		return result;
	}
}
