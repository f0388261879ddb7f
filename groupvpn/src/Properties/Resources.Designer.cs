namespace groupvpn.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("groupvpn.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての リソース検索に対する現在のスレッドの CurrentUICulture
        ///   プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   System.Drawing.Icon に類似した型 (System.Drawing.Icon) のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Icon app_ico {
            get {
                object obj = ResourceManager.GetObject("app_ico", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に類似した型 (System.Drawing.Bitmap) のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap appicon {
            get {
                object obj = ResourceManager.GetObject("appicon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に類似した型 (System.Drawing.Bitmap) のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap close_button1 {
            get {
                object obj = ResourceManager.GetObject("close_button1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   groupvpn という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string CompanyName {
            get {
                return ResourceManager.GetString("CompanyName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に類似した型 (System.Drawing.Bitmap) のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap connect_button_gray {
            get {
                object obj = ResourceManager.GetObject("connect_button_gray", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に類似した型 (System.Drawing.Bitmap) のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap connect_button_green {
            get {
                object obj = ResourceManager.GetObject("connect_button_green", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に類似した型 (System.Drawing.Bitmap) のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap connect_button_orange {
            get {
                object obj = ResourceManager.GetObject("connect_button_orange", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に類似した型 (System.Drawing.Bitmap) のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap flg_ger {
            get {
                object obj = ResourceManager.GetObject("flg_ger", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に類似した型 (System.Drawing.Bitmap) のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap flg_jpn {
            get {
                object obj = ResourceManager.GetObject("flg_jpn", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に類似した型 (System.Drawing.Bitmap) のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap flg_kr {
            get {
                object obj = ResourceManager.GetObject("flg_kr", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に類似した型 (System.Drawing.Bitmap) のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap flg_tw {
            get {
                object obj = ResourceManager.GetObject("flg_tw", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に類似した型 (System.Drawing.Bitmap) のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap flg_us {
            get {
                object obj = ResourceManager.GetObject("flg_us", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Icon に類似した型 (System.Drawing.Icon) のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Icon groupvpn_app {
            get {
                object obj = ResourceManager.GetObject("groupvpn_app", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Icon に類似した型 (System.Drawing.Icon) のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Icon icon_green {
            get {
                object obj = ResourceManager.GetObject("icon_green", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Icon に類似した型 (System.Drawing.Icon) のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Icon icon_normal {
            get {
                object obj = ResourceManager.GetObject("icon_normal", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Icon に類似した型 (System.Drawing.Icon) のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Icon key_16px {
            get {
                object obj = ResourceManager.GetObject("key_16px", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Icon に類似した型 (System.Drawing.Icon) のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Icon key_256px {
            get {
                object obj = ResourceManager.GetObject("key_256px", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に類似した型 (System.Drawing.Bitmap) のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap loading {
            get {
                object obj = ResourceManager.GetObject("loading", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   ログイン時認証エラーの際に表示するメッセージ。
        ///&lt;hr /&gt;で改行されます。
        /// </summary>
        internal static string LOGIN_AUTH_FAILED {
            get {
                return ResourceManager.GetString("LOGIN_AUTH_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「終了しますか？」 というようなメッセージを入れる感じ。
        /// </summary>
        internal static string MSG_END {
            get {
                return ResourceManager.GetString("MSG_END", resourceCulture);
            }
        }
        
        /// <summary>
        ///   グループ専用VPN というようなものを入れる感じ。
        /// </summary>
        internal static string MSG_TITLE {
            get {
                return ResourceManager.GetString("MSG_TITLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   System.Drawing.Icon に類似した型 (System.Drawing.Icon) のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Icon orange_light {
            get {
                object obj = ResourceManager.GetObject("orange_light", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   グループ専用VPN というようなものを入れる感じ。
        /// </summary>
        internal static string ProductName {
            get {
                return ResourceManager.GetString("ProductName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に類似した型 (System.Drawing.Bitmap) のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap q {
            get {
                object obj = ResourceManager.GetObject("q", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に類似した型 (System.Drawing.Bitmap) のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap remove_button1 {
            get {
                object obj = ResourceManager.GetObject("remove_button1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に類似した型 (System.Drawing.Bitmap) のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap setting_button1 {
            get {
                object obj = ResourceManager.GetObject("setting_button1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   example: https://example.com/ エラー原因について調べたり、対処法を知ることのできるページのURLの初期値
        ///。
        /// </summary>
        internal static string TroubleShootURL {
            get {
                return ResourceManager.GetString("TroubleShootURL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   System.Drawing.Icon に類似した型 (System.Drawing.Icon) のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Icon user_16px {
            get {
                object obj = ResourceManager.GetObject("user_16px", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Icon に類似した型 (System.Drawing.Icon) のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Icon user_256px {
            get {
                object obj = ResourceManager.GetObject("user_256px", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Icon に類似した型 (System.Drawing.Icon) のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Icon yellow_light {
            get {
                object obj = ResourceManager.GetObject("yellow_light", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
    }
}
