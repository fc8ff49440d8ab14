/*
 * Plain holder for a role name and two string arrays, with no logic.
 */
namespace Oblatix.ManicTime.Server.Controllers.WebSite.Admin.Settings.Roles;

public class SaveRoleGetModel
{
	public string Name { get; set; }
	public string[] AllUsers { get; set; }
	public string[] Users { get; set; }
}
