/*
 * Enemy catalog reply that carries one detailed entry in its single field.
 */
using System;

namespace Core.VO
{
	[Serializable]
	public class CatalogEnemyResVO : BaseVO
	{
		public EnemyCatalogDetailVO catalog;
	}
}
