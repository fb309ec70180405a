/*
 * Each user subclass picks its access level by setting Roles in its constructor. Base constructors
 * run first, so the most derived class's value is the one that stays. HasAccess parses a role name
 * and compares it with Roles by the enum's numeric order, and ToString shows the localized role
 * label.
 */
using System;

namespace UI.RoleBased
{
	public class adminUser : SuperUser
	{

		public adminUser()
		{
			Roles = User.Role.Admin;
		}
	}

	public class basicUser : User
	{
		public basicUser()
		{
			Roles = User.Role.Basic;
		}

	}

	public class DevUser : adminUser
	{
		public DevUser()
		{
			// SuperUser and adminUser have already set their levels by this point, so a DevUser
			// always ends with Dev.
			Roles = User.Role.Dev;
		}
	}

	public class SuperUser : User
	{
		public SuperUser()
		{
			Roles = User.Role.SuperUser;
		}
	}

	public abstract class User
	{
		public enum Role
		{
			Basic = 0,
			SuperUser = 1,
			Admin = 2,
			Dev = 3
		}

		public string Name { get; set; }
		/// <summary>
		/// Fills the localized template with the role's resource label, or with the raw enum name
		/// for a value outside the four cases.
		/// </summary>
		public string RoleName { get { return string.Format(UI.Properties.Resources.UI_RoleBased_CurrentRole, GetLocalizedRoleName(Roles)); } }

		private string GetLocalizedRoleName(Role role)
		{
			return role switch
			{
				Role.Basic => UI.Properties.Resources.UI_RoleBased_Role_Basic,
				Role.SuperUser => UI.Properties.Resources.UI_RoleBased_Role_SuperUser,
				Role.Admin => UI.Properties.Resources.UI_RoleBased_Role_Admin,
				Role.Dev => UI.Properties.Resources.UI_RoleBased_Role_Dev,
				_ => role.ToString()
			};
		}

		internal bool HasAccess(string v)
		{
			// The check follows enum order. A Dev (3) user passes a check for "Admin" (2), while a
			// Basic (0) user fails it. TryParse also accepts numeric text such as "1".
			return GetRole(v) <= Roles;
		}

		public Role Roles { get; protected set; }

		public override string ToString()
		{
			return RoleName;

		}

		protected User()
		{

		}

		protected Role GetRole(string role)
		{

			if (Enum.TryParse<Role>(role, out Role res))
			{

				return res;
			}

			// An unparseable or empty name maps to a value above every level, so no user
			// passes such a check.
			return (Role)int.MaxValue;
		}

	}
}
