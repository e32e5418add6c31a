/*
 * Serializable response shapes for the in-app purchase endpoints that IapProxy calls: the package
 * list with its spending threshold, age verification, a product check, the two purchase steps, and
 * purchase history.
 */
using Jalriren.IAP;
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing;


namespace Core.VO
{
	/// <summary>
	/// S-002
	/// </summary>
    [System.Serializable]
	public class PackageListResVO : BaseVO
	{
        public List<PackageMasterVO> packages; //パッケージリスト情報
        public bool age_verification_flg; //年齢認証済みかどうか
        public int monthly_price; //過課金のしきい値 金額
        public bool overage_flg; //過課金のしきい値を超えているかどうか
	}

    /// <summary>
    /// 課金年齢認証
    /// </summary>
    [System.Serializable]
    public class AgeVerificationResVO : BaseVO
    {
        public int monthly_price; //過課金のしきい値 金額
        public bool overage_flg; //過課金のしきい値を超えているかどうか
    }

    /// <summary>
    /// プロダクト確認結果
    /// </summary>
    [Serializable]
    public class CheckProductResVO : BaseVO
    {
        public bool available_flg; // プロダクト情報が正常化どうか。ストアでの確認状況
        public string message = string.Empty; // プロダクト情報エラーの理由体
    }	
    
    
    
    [System.Serializable]
    public class StartTransRes : BaseVO
    {
        /// <summary>
        /// IapProxy.Purchase copies state and transaction_code onto the PurchaseData it was given;
        /// package is used only when that data has no vo yet.
        /// </summary>
        public PurchaseData.STATE state;
        public string transaction_code;
        public PackageMasterVO package;
    }

    [System.Serializable]
    public class CompleteRes : BaseVO
    {
        /// <summary>
        /// IapProxy.CompletePurchase reads only player.charge_point from here into the shared
        /// player; package fills PurchaseData.vo only when it is null.
        /// </summary>
        public PlayerVO player;
        public PackageMasterVO package;
    }


    /// <summary>
    /// パッケージ購入履歴一覧
    /// </summary>
    [System.Serializable]
    public class PaymentHistoriesVO : BaseVO
    {
        public List<PaymentHistoryVO> histories; // パッケージ購入履歴一覧
    }
    /// <summary>
    /// パッケージ購入履歴
    /// </summary>
    [System.Serializable]
    public class PaymentHistoryVO : BaseVO
    {
        public string name; //パッケージ名称
        public int price; //販売価格
        public int paid_point; //チャージマナ（有料）
        public int free_point; //チャージマナ（無料）
        /// <summary>
        /// Kept as the raw string the server sends; nothing here parses it.
        /// </summary>
        public string complete_at; //課金日時
    }
}
