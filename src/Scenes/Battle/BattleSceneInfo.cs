/*
 * Carries what the battle scene needs at load (connection info and battle type) and defines a
 * component that groups received battle message info.
 */
using System.Collections.Generic;
using Core;
using Core.Battle.Message;
using Core.VO;

namespace Scenes.Battle
{
	public class BattleSceneInfo : SceneInfo
	{
		public ConnectInfo connectInfo;
		public BATTLE_TYPE battleType;

		/// <summary>
		/// connectInfo is created here so Load can set its serverURL directly on a fresh instance.
		/// </summary>
		public BattleSceneInfo()
		{
			connectInfo = new ConnectInfo();
		}
	}
	/// <summary>
	/// The lists start empty so messages can be added without null checks; initInfo and
	/// battleResultInfo start null.
	/// </summary>
	public class BattleServerInfo : Core.BaseScript
	{
		public InitInfo initInfo;

		public List<TurnInitInfo> turnInitInfo = new List<TurnInitInfo>();

		public List<PreAttackInfo> preAttackInfo = new List<PreAttackInfo>();

		public List<EnemyLinesInfo> enemyLinesInfo = new List<EnemyLinesInfo>();

		public List<DrawUnitsInfo> drawUnitsInfo = new List<DrawUnitsInfo>();

		public List<NextUnitsInfo> nextUnitsInfo = new List<NextUnitsInfo>();

		public List<TurnResultInfo> turnResultInfo = new List<TurnResultInfo>();

		public BattleResultInfo battleResultInfo;
	}
}
