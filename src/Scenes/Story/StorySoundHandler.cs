using Jalriren.Cri;
using AssetBundles;
using Core;
using Core.VO;
using UnityEngine;
using UniRx;

namespace Scenes.Story
{
	/// <summary>
	/// STORYシーンでのSE、BGM再生コントロールを行うハンドラクラス
	/// </summary>
	public class StorySoundHandler : CriHandlerBase
	{
	}
}
