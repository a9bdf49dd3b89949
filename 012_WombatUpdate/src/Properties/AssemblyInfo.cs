// Update.exe reads its log4net configuration from its App.config when the first logger is made.
[assembly: log4net.Config.XmlConfigurator]
