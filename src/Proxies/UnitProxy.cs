/*
 * Wraps the unit endpoints: the unit list, per-unit page data for compose, evolve, custom and skin
 * views, the matching actions, and bless status. Every per-unit call puts the unit id in the URL
 * path. GETs fetch page data and POSTs make changes, and each method returns the loader's promise
 * unresolved. Actions that take arguments serialize them through private `BaseParam` subclasses,
 * while `Evolve` and `PostUnitBlessIndex` post without a body.
 */
using System;

using Shared;

using Core;
using Core.VO;
using UnityEngine.Networking;

namespace Proxies {
    /// <summary>
    /// ユニット情報関連のAPIを処理します
    /// </summary>
    public class UnitProxy : BaseProxy
    {
        /*****************/
        // Unit
        /*****************/
        /// <summary>
        /// [GET] ユニット一覧の取得
        /// </summary>
        public Promise<UnitsResVO> Units()
        {
            // units.json
            var promise = App.loader.GetJsonPromise<UnitsResVO>("/api/units.json");
            // Resolves to the units together with their experience tables, color experience ratios
            // and the selected deck.
            return promise;
        }

        /// <summary>
        /// [GET] 合成ページ取得
        /// </summary>
        public Promise<UnitShowComposeResVO> ShowCompose(int unitId)
        {
            // show_compose
            var url = "/api/units/" + unitId + "/show_compose";

            // show_compose
            var promise = App.loader.GetJsonPromise<UnitShowComposeResVO>(url);
            // The unit id is joined into the path, as in /api/units/17/show_compose. The reply
            // holds the unit, its level table and every item, and `compose_items` narrows these to
            // experience items when read.
            return promise;
        }

        /// <summary>
        /// [POST] 合成実行
        /// </summary>
        public Promise<UnitComposeResVO> AddExp(int unitId, int itemId, int num)
        {
            // add_exp
            var url = "/api/units/" + unitId + "/add_exp";

            // add_exp:AddExpParam
            var param = new AddExpParam(itemId, num).json;

            // add_exp
            var promise = App.loader.PostJsonPromise<UnitComposeResVO>(url, param);
            // The item and the count go in the body as `item_id` and `item_num`. For example, 3 of
            // item 8 posts `item_id` 8 and `item_num` 3. The reply holds the unit and `add_exp`.
            return promise;
        }

        /// <summary>
        /// [GET] 進化ページ取得
        /// </summary>
        public Promise<UnitShowEvolveResVO> ShowEvolve(int unitId)
        {
            // show_evolve
            var url = "/api/units/" + unitId + "/show_evolve";

            // show_evolve
            var promise = App.loader.GetJsonPromise<UnitShowEvolveResVO>(url);
            // Resolves to the unit plus two lists, `items` and `evolve_items`, both filled by the
            // server.
            return promise;
        }

        /// <summary>
        /// [POST] 進化実行
        /// </summary>
        public Promise<UnitEvolveResVO> Evolve(int unitId)
        {
            // evolve
            var url = "/api/units/" + unitId + "/evolve";

            // evolve
            var promise = App.loader.PostJsonPromise<UnitEvolveResVO>(url);
            // Posts to the unit's evolve path with no body, so the unit id in the path is the only
            // input.
            return promise;
        }

        /// <summary>
        /// [GET] カスタムページ取得
        /// </summary>
        public Promise<UnitShowCustomResVO> ShowCustom(int unitId)
        {
            // show_custom
            var url = "/api/units/" + unitId + "/show_custom";

            // show_custom
            var promise = App.loader.GetJsonPromise<UnitShowCustomResVO>(url);
            // Resolves to the unit, `items`, `currency`, `max_row` and the list of customs.
            return promise;
        }

        /// <summary>
        /// [GET] スキンページ取得
        /// </summary>
        public Promise<UnitShowSkinResVO> ShowSkin(int unitId)
        {
            // show_skin
            var url = "/api/units/" + unitId + "/show_skin";

            // show_skin
            var promise = App.loader.GetJsonPromise<UnitShowSkinResVO>(url);
            // Resolves to a `UnitShowSkinResVO` that holds only the unit.
            return promise;
        }
        /// <summary>
        /// [POST] 能力付与
        /// </summary>
        public Promise<UnitShowCustomResVO> Custom(int unitId, int customCode)
        {
            // Posts the custom code to the unit's add_custom path.
            var url = "/api/units/" + unitId + "/add_custom";

            var param = new CustomParam(customCode).json;

            // The reply has the same type as `ShowCustom`, so the caller gets page data back
            // without a second GET.
            var promise = App.loader.PostJsonPromise<UnitShowCustomResVO>(url, param);
            return promise;
        }

        /// <summary>
        /// [POST] 選択中テクスチャの更新
        /// </summary>
        public Promise<AvatarVO> UpdateSelectedSkin(int id, int avatarCode)
        {
            var param = new ChangeSkinParam(avatarCode);
            // The unit id goes in the path and the avatar code goes in the body as `avatar_code`.
            // The reply is an `AvatarVO`.
            var promise = loader.PostJsonPromise<AvatarVO>($"/api/units/{id}/change_avatar", param.json);
            return promise;
        }

        /// <summary>
        /// [POST] ガーデン情報のアバター更新
        /// </summary>
        public Promise<GardenAvatarVO> UpdateGardenAvatar(int id, int gardenAvatarCode, bool isDefault)
        {
            var param = new ChangeGardenAvatarParam(gardenAvatarCode, isDefault);
            // `isDefault` is sent as `default_flg` next to `garden_avatar_code`. The reply is a
            // `GardenAvatarVO`.
            var promise = loader.PostJsonPromise<GardenAvatarVO>($"/api/units/{id}/change_garden_avatar", param.json);
            return promise;
        }

        /// <summary>
        /// ユニット詳細
        /// </summary>
        /// <param name="unitId"></param>
        /// <returns></returns>
        public Promise<UnitVO> GetUnitDetailIndex(int unitId)
        {
            // GETs the bare unit path with no suffix and resolves to a plain `UnitVO`.
            var promise = loader.GetJsonPromise<UnitVO>($"/api/units/{unitId}");
            return promise;
        }
        
        /// <summary>
        /// 既にされている祝福内容を取得する
        /// </summary>
        /// <param name="unitId"></param>
        /// <returns></returns>
        public Promise<UnitBlessVO> GetUnitBlessIndex(int unitId)
        {
            var promise = loader.GetJsonPromise<UnitBlessVO>($"/api/units/{unitId}/show_bless");
            return promise;
        }
        /// <summary>
        /// 祝福の要求
        /// </summary>
        /// <param name="unitId"></param>
        /// <returns></returns>
        public Promise<UnitBlessVO> PostUnitBlessIndex(int unitId)
        {
            // `GetUnitBlessIndex` reads show_bless with a GET. This method posts to add_bless with
            // no body, and both resolve to `UnitBlessVO`.
            var promise = loader.PostJsonPromise<UnitBlessVO>($"/api/units/{unitId}/add_bless");
            return promise;
        }

        /*****************/
        // Param
        /*****************/
        [Serializable]
        private class AddExpParam : BaseParam
        {
            public int item_id;
            /// <summary>
            /// `item_num` receives the `num` argument of `AddExp`.
            /// </summary>
            public int item_num;

            public AddExpParam(int itemId, int itemNum)
            {
                item_id = itemId;
                item_num = itemNum;
            }
        }

        [Serializable]
        private class CustomParam : BaseParam
        {
            /// <summary>
            /// Body for `Custom`, carrying only the custom code.
            /// </summary>
            public int custom_code;
            public CustomParam(int customCode)
            {
                custom_code = customCode;
            }
        }

        [Serializable]
        private class ChangeSkinParam : BaseParam
        {
            public int avatar_code;

            public ChangeSkinParam(int avatarCode)
            {
                avatar_code = avatarCode;
            }
        }

        [Serializable]
        private class ChangeGardenAvatarParam : BaseParam
        {
            public int garden_avatar_code;
            public bool default_flg;
            
            public ChangeGardenAvatarParam(int gardenAvatarCode, bool default_flg)
            {
                garden_avatar_code = gardenAvatarCode;
                this.default_flg = default_flg;
            }
        }
    }
}
