namespace WombatLegacy.Tinters
{
    public class IDDConfigShower : IIDDConfigShower
    {
        /// <summary>
        /// Static factory that can be replaced, so another wrapper can be supplied before
        /// construction.
        /// </summary>
        public static CreateIdexControllerWrapperHandler CreateIdexControllerWrapper =
            () => new IdexControllerWrapper();

        private readonly IIdexControllerWrapper _idxController;

        public IDDConfigShower()
        {
            // The wrapper is created once for each instance.
            _idxController = CreateIdexControllerWrapper();
        }

        /// <summary>
        /// Loads the dispenser with the given configuration and opens its editor at the safe level.
        /// </summary>
        public void Show(string configFileName)
        {
            _idxController.StartInit(configFileName);
            _idxController.ShowConfigEditorSafe();
        }
    }
}
