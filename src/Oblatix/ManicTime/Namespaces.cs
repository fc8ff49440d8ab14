// Namespaces that files import and that no type of this slice fills.

namespace Oblatix.ManicTime.Security { }
namespace Oblatix.ManicTime.Server.Achievements { }
namespace Oblatix.ManicTime.Server.AppSettings { }
namespace Oblatix.ManicTime.Server.Authentication.CookieAuthentication { }
namespace Oblatix.ManicTime.Server.Authentication.PasswordHashing { }
namespace Oblatix.ManicTime.Server.Configuration.ConfigurationStore { }
namespace Oblatix.ManicTime.Server.Daemon.Tasks.UserExtension { }
namespace Oblatix.ManicTime.Server.Data { }
namespace Oblatix.ManicTime.Server.Email { }
namespace Oblatix.ManicTime.Server.Encryption { }
namespace Oblatix.ManicTime.Server.Logging { }
namespace Oblatix.ManicTime.Server.Resources.Rules { }
namespace Oblatix.ManicTime.Server.Resources.V3 { }
namespace Oblatix.ManicTime.Server.Rules { }
namespace Oblatix.ManicTime.Server.SpentTimes { }
namespace Oblatix.ManicTime.Server.Tags { }
namespace Oblatix.ManicTime.Server.Teams { }
namespace Oblatix.ManicTime.Server.Users.Exceptions { }
namespace Oblatix.ManicTime.Server.WorkTime.HoursPerDateRange { }
namespace Oblatix.ManicTime.Shared.Enums { }
namespace Oblatix.ManicTime.Shared.ExceptionHandling { }
namespace Oblatix.ManicTime.Shared.ExtensionMethods { }
