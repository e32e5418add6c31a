/*
 * On each primary mouse press or tap, moves a particle system to the pointer's world position in
 * front of the camera and emits one particle.
 */
using UnityEngine;

/// <summary>
/// タップしたところにエフェクトを表示する
/// </summary>
public class TapEffect : MonoBehaviour {
	[SerializeField]
	private ParticleSystem tapEffect;
	[SerializeField]
	private Camera _camera;
	
	void Update () {
		if (Input.GetMouseButtonDown (0))
		{
			// ParticleSystemは手前に置いとかないと見えないので、カメラの前方10m分ずらした位置に表示する。
			var worldMousePos = _camera.ScreenToWorldPoint(Input.mousePosition + _camera.transform.forward * 10);

			tapEffect.transform.position = worldMousePos;

			// ParticleSystemを発生させる
			tapEffect.Emit(1);
		}
	}
}
