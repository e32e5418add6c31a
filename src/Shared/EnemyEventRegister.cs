/*
 * Forwards each OnAttack call to onAttackCallback when one is set; Enemy2DObject uses it to set
 * its attacking flag.
 */
using UnityEngine;

namespace Shared
{
    public class EnemyEventRegister : MonoBehaviour
    {
        public System.Action onAttackCallback;

        public void OnAttack()
        {
            if (onAttackCallback != null)
            {
                onAttackCallback();
            }
        }
    }
}
