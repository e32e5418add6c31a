/*
 * An empty BaseScript subclass that adds no fields or behavior.
 */
using Core;
using UnityEngine;

namespace Scenes.Shop
{
    public class ShopChargePointItemView : BaseScript
    {
    }
}
