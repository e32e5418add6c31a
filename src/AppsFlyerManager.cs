/*
 * Static helpers that report game events to the AppsFlyer SDK. Each method fills a new string
 * dictionary with event parameters and sends it under an event name through
 * AppsFlyer.trackRichEvent. trackEnterGarden instead uses trackEvent with a single value.
 * trackCreatedPlayer also reports a login right after the registration event.
 */
using System.Collections.Generic;
using Jalriren.IAP;
using Core.VO;
using UnityEngine;

public class AppsFlyerManager
{
  public static void trackPurchase(PurchaseData data)
  {
    var eventValue = new Dictionary<string, string>();
    eventValue.Add("af_content_id", data.vo.product_id);
    eventValue.Add("af_content_type", "power");
    // The same price is sent as both af_price and af_revenue. Quantity is fixed at 1 and currency
    // at JPY for every purchase.
    eventValue.Add("af_price", data.vo.price.ToString());
    eventValue.Add("af_revenue", data.vo.price.ToString());
    eventValue.Add("af_quantity", "1");
    eventValue.Add("af_currency", "JPY");
    AppsFlyer.trackRichEvent("af_purchase", eventValue);
  }

  public static void trackRankUp()
  {
    // Rank and story code are read from the shared player at call time, so the event carries
    // whatever values are stored at that moment.
    var playerVO = Core.App.core.player;
    var eventValue = new Dictionary<string, string>();
    eventValue.Add("af_level", playerVO.rank.ToString());
    eventValue.Add("af_param_1", playerVO.story.code.ToString());
    AppsFlyer.trackRichEvent("af_level_achieved", eventValue);
  }

  public static void trackCreatedPlayer()
  {
    // The registration method is always reported as "none".
    string registrationMethod = "none";
    var eventValue = new Dictionary<string, string>();
    eventValue.Add("af_registration_method", registrationMethod);
    AppsFlyer.trackRichEvent("af_complete_registration", eventValue);

    trackLogin();
  }

  public static void trackLogin()
  {
    var eventValue = new Dictionary<string, string>();
    // The login event carries no parameters.
    AppsFlyer.trackRichEvent("af_login", eventValue);
  }

  public static void trackTutorial(int tutorialKind)
  {
    var eventValue = new Dictionary<string, string>();
    eventValue.Add("af_success", "1");
    eventValue.Add("af_content_id", tutorialKind.ToString());
    AppsFlyer.trackRichEvent("af_tutorial_completion", eventValue);
  }

  public static void trackEnterGarden()
  {
    AppsFlyer.trackEvent("af_content_view", "garden");
  }

  public static void trackEnterBattle(int dungeon_code)
  {
    var eventValue = new Dictionary<string, string>();
    eventValue.Add("af_content_type", "battle");
    eventValue.Add("af_content_id", dungeon_code.ToString());
    AppsFlyer.trackRichEvent("af_content_view", eventValue);
  }

  public static void trackSpentingPower(SpentPowerType type, int amount)
  {
    var eventValue = new Dictionary<string, string>();
    // The spent amount goes out as af_price, and the enum name becomes the content id; for example
    // SpentPowerType.Gacha is sent as "Gacha".
    eventValue.Add("af_price", amount.ToString());
    eventValue.Add("af_content_type", "power");
    eventValue.Add("af_content_id", type.ToString());
    AppsFlyer.trackRichEvent("af_spent_credits", eventValue);
  }

  /// <summary>
  /// Member names are sent as text, so renaming a member changes the id that is reported.
  /// </summary>
  public enum SpentPowerType
  {
    Ap,
    Rp,
    Gacha,
    Shop,
    Enhance
  }
}
