using System;
using System.Collections.Generic;

using Shared;

using Core;
using Core.VO;

namespace Proxies
{
    /// <summary>
    /// デッキ関連のAPIを処理します. The deck id goes in the path of every call on one deck.
    /// </summary>
    public class DeckProxy : BaseProxy
    {
        public DeckProxy()
        {
        }

        /// <summary>
        /// [GET] デッキ一覧の取得, with the units and weapons the decks can hold.
        /// </summary>
        public Promise<DecksVO> Get()
        {
            return loader.GetJsonPromise<DecksVO>("/api/decks");
        }

        /// <summary>
        /// [POST] デッキ編成の更新; the slots are sent in order.
        /// </summary>
        public Promise<DeckVO> Update(int id, List<UpdateDeckUnitVO> deckUnits)
        {
            var param = new UpdateParam(deckUnits);
            return loader.PostJsonPromise<DeckVO>($"/api/decks/{id}/update", param.json);
        }

        /// <summary>
        /// [POST] デッキ名変更
        /// </summary>
        public Promise<DeckNameVO> ChangeName(int id, string newName)
        {
            var param = new ChangeNameParam(newName);
            return loader.PostJsonPromise<DeckNameVO>($"/api/decks/{id}/change_name", param.json);
        }

        /// <summary>
        /// [POST] 出撃デッキの選択
        /// </summary>
        public Promise<SelectedDecksVO> Select(int id)
        {
            return loader.PostJsonPromise<SelectedDecksVO>($"/api/decks/{id}/select");
        }

        [Serializable]
        private class UpdateParam : BaseParam
        {
            public List<UpdateDeckUnitVO> deck_units;

            public UpdateParam(List<UpdateDeckUnitVO> deckUnits)
            {
                deck_units = deckUnits;
            }
        }

        [Serializable]
        private class ChangeNameParam : BaseParam
        {
            public string new_name;

            public ChangeNameParam(string newName)
            {
                new_name = newName;
            }
        }
    }
}
