namespace WeifenLuo.WinFormsUI.Docking {
    #region Localized descriptions & categories
    [System.AttributeUsage(System.AttributeTargets.All)]
    internal sealed class LocalizedDescriptionAttribute : System.ComponentModel.DescriptionAttribute {
        private bool m_initialized;
        public LocalizedDescriptionAttribute(string key) : base(key) {
        }
        public override string Description {
            get {
                if (!m_initialized) {
                    DescriptionValue = ResourceHelper.GetString(base.Description);

                    if (DescriptionValue == null)
                        DescriptionValue = "";

                    m_initialized = true;
                }

                return DescriptionValue;
            }
        }
    }
    [System.AttributeUsage(System.AttributeTargets.All)]
    internal sealed class LocalizedCategoryAttribute : System.ComponentModel.CategoryAttribute {
        public LocalizedCategoryAttribute(string key) : base(key) {
        }
        protected override string GetLocalizedString(string key) {
            return ResourceHelper.GetString(key);
        }
    }
    #endregion

    internal static class ResourceHelper {
        private static global::System.Resources.ResourceManager _resourceManager;

        private static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (_resourceManager == null)
                    _resourceManager = new global::System.Resources.ResourceManager("WeifenLuo.WinFormsUI.Docking.Strings", typeof(ResourceHelper).Assembly);

                return _resourceManager;
            }
        }

        public static string GetString(string name) {
            return ResourceManager.GetString(name);
        }
    }
}
