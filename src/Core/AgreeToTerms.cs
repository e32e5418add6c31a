using Core;

namespace Core
{
    public class AgreeToTerms : SavableSingleton<AgreeToTerms>
    {
        // True: 新規ユーザー登録の同意
        public bool agreeToTerms = false;
        // True: PlayerCreate 実行済み
        public bool created_player = false;
    }
}
