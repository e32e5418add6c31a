/*
 * Shows the wave and turn counters. Init hides them; Show fills all three texts and shows them;
 * UpdateWave and UpdateTurn change one text and replay that text's "Start" animation.
 */
using Core;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Battle
{
	public class BattleWaveTurn : BaseScript
	{
		[SerializeField] Text wave;
		[SerializeField] Text waveNum;
        [SerializeField] Text turn;

		public void Init()
		{
            SetActive(false);
		}

		public void Show(int wave, int waveNum, int turn)
		{
			this.wave.text = wave.ToString();
			this.waveNum.text = waveNum.ToString();
			this.turn.text = turn.ToString();
            SetActive(true);
        }

		public void UpdateWave(int wave)
		{
			this.wave.text = wave.ToString();
			var anim = this.wave.GetComponent<Animator>();
			// Normalized time 0 restarts the animation even if it is already playing.
			anim.Play("Start", 0, 0);
		}

		public void UpdateTurn(int turn)
		{
			this.turn.text = turn.ToString();
			var anim = this.turn.GetComponent<Animator>();
			anim.Play("Start", 0, 0);
		}
	}
}
