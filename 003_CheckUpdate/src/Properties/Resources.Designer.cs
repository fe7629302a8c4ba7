namespace CheckUpdate.Properties {
    /// <summary>
    ///   一個強型別的資源類別，用以尋找當做參數等的當地語系化字串。
    /// </summary>
    // 這個類別是自動產生的，其順序應該是透過類似 ResGen 或 Visual Studio 的工具從 
    // .resx 檔產生的。
    // 方法 1) 若要加入或移除成員，請編輯您的 .ResX 檔，然後重新執行 ResGen
    //      (搭配 /str 選項) 或重建您的 VS 專案。
    // 方法 2) 若要手動加入或移除此檔案中的成員，請中止 ResGen/VS 檔案監看
    //      器 (在專案內容中設定該檔案的 [Custom Tool](自訂工具)
    //      屬性為 "")，加入或移除成員，然後設定屬性再次設定為 "PublicResXFileCodeGenerator"
    //      來重新啟用 ResGen/VS 檔案監看器。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   傳回這個類別所使用的快取的 ResourceManager 執行個體。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CheckUpdate.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   覆寫目前執行緒的 CurrentUICulture 屬性，對象為
        ///   使用這個強型別資源類別的所有資源查閱。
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
    }
}
