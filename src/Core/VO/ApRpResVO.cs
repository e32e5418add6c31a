/*
 * Response data for stamina and raid point item use or purchase, carrying updated items and
 * balances.
 */
using System;
using System.Collections.Generic;

namespace Core.VO
{
    [Serializable]
    public class ApRpResVO: BaseVO
    {
        public List<ItemVO> items;
        public ChargePointVO charge_point;
        public StaminaVO stamina;
        public RaidPointVO raid_point;
    }
}
