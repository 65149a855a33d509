/*
 * Namespaces that the scripts import in using lines but take no type from: they stay empty.
 */
namespace LorreNix.FilePackage { }
namespace LorreNix.DataCollector { }
namespace LorreNix.GPv3Integration.ReportSystem { }
namespace LorreNix.GPv3Integration.ReportSystem.Providers { }
namespace AssetProvider { }
namespace Assets.FileDownloader { }
