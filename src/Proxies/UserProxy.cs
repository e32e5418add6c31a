/*
 * Handles account setup and account transfer. `Create` and `Login` are coroutines that pass only
 * failures to the given `SPromise`. On success they store results in saved singletons: `Create`
 * saves the new uuid, and `Login` sets the assets version and the saved terms state. Transfer-code
 * issuing and account transfer return promises, like the other proxies. The platform is reported
 * to the server as a number, and `GetPlatformString` gives it as a display string.
 */
using UnityEngine;
using System;
using System.Collections;
using Shared;

using Core;
using Core.VO;

using A = Core.App;

namespace Proxies {

    public class UserProxy : BaseProxy
    {
        public UserProxy() {}

        [Serializable]
        private class CreateParam : BaseParam {
            public int platform_type;

            public CreateParam (int platformType) {
                platform_type = platformType;
            }
        }

        // プラットフォームタイプを取得
        private int GetPlatformType()
        {
            // Maps the runtime to the `platform_type` sent by `Create`: 3 for iPhone, 2 for
            // Android and 1 for any other runtime, such as the editor.
            if( Application.platform == RuntimePlatform.IPhonePlayer ) {
                return 3;
            } else
            if( Application.platform == RuntimePlatform.Android ) {
                return 2;
            }
            return 1;
        }

        // プラットフォームタイプ文字列を取得
        public string GetPlatformString()
        {
            if( Application.platform == RuntimePlatform.IPhonePlayer ) {
                return "iOS";
            } else
            if( Application.platform == RuntimePlatform.Android ) {
                return "Android";
            }
            // Any runtime other than iPhone or Android gets this fallback label.
            return "ブラウザ";
        }

        public IEnumerator Create(SPromise promise) {

            // create.CreateParam
            var p = new CreateParam( GetPlatformType() );

            // create
            yield return A.loader.PostJson<UserCreateResVO>( "/api/users.json", p.json
                , uvo=>{
                    // Uuid保存
                    Uuid uuid = SavableSingleton<Uuid>.Instance;
                    // Keeps the server-issued uuid in the `Uuid` singleton and saves it at once.
                    // `Login` later takes a uuid as its argument.
                    uuid.uuid = uvo.uuid;
                    uuid.Save();
                }
                , promise.Reject
            );
        }

        public IEnumerator Login(string uuid, SPromise promise) {

            // login
            var url = "/api/users/login?uuid=" + uuid;
            // The uuid is sent in the query string of a GET, and no options are passed.
            yield return A.loader.GetJson<UserLoginResVO>( url, null
                , vo=>{
                    // アセットバージョン設定
                    ServerConfig.Instance.SetAssetsVersion( vo.assets_version );

                    // AgreeToTerms保存
                    AgreeToTerms a = SavableSingleton<AgreeToTerms>.Instance;
                    a.created_player = vo.created_player;
                    // A player that already exists counts as having agreed to the terms. When the
                    // value is false, `agreeToTerms` keeps its saved value and is not cleared.
                    if( a.created_player) { 
                        a.agreeToTerms = true;
                    }
                    a.Save();
                }
                , promise.Reject
            );
        }


        [Serializable]
        private class CreateTransferCodeParam : BaseParam
        {
            public string password;
            public string password_confirm;

            public CreateTransferCodeParam(string password, string passwordConfirm)
            {
                this.password = password;
                this.password_confirm = passwordConfirm;
            }
        }
        /// <summary>
        /// [POST] 引き継ぎコード発行
        /// </summary>
        public Promise<UserCreateTransferCodeResVO> CreateTransferCode(string password, string passwordConfirm)
        {
            // Sends the password and its confirmation together. The reply carries the issued
            // `transfer_code`.
            var param = new CreateTransferCodeParam(password, passwordConfirm);
            var response = loader.PostJsonPromise<UserCreateTransferCodeResVO>($"/api/users/publish_transfer_code.json", param.json);
            return response;
        }

        [Serializable]
        private class TransferParam : BaseParam
        {
            public string transfer_code;
            public string password;
            public bool link;

            public TransferParam(string transferCode, string password, bool link)
            {
                transfer_code = transferCode;
                this.password = password;
                this.link = link;
            }
        }
        
        /// <summary>
        /// [POST] 別アカウント/スマホデータ引き継ぎ
        /// </summary>
        public Promise<UserTransferResVO> Transfer(string transferCode, string password, bool link)
        {
            // `link` is sent together with the transfer code and the password. The reply carries
            // `new_player_id`.
            var response = loader.PostJsonPromise<UserTransferResVO>($"/api/users/transfer_player.json", new TransferParam(transferCode, password, link).json);
            return response;
        }
    }
}
