/*
 * Turns the loaded matrix table into Active Directory group memberships. Every column other than
 * Nom, Prenom and Utilisateur names a resource. For each one, applyPermission empties G_<name>_L
 * and G_<name>_E, then walks the rows and adds each row's user to the _L group for a cell of L or
 * to the _E group for E. Progress goes to the form's UpdateUI, and results go to a log named
 * uniquely for each instance.
 */
using ActiveDirectoryHelper;
using System;
using System.Collections.Generic;
using System.Data;

namespace RespMatrice
{
	public class MatriceExec
	{
		public DataTable MatricePermission;

		public List<User> userList
		{
			get;
			set;
		}

		public List<string> groupList
		{
			get;
			set;
		}

		public string logFileName;

		public ActiveDirectoryHlp adHelper
		{
			get;
			set;
		}

		public Matrice CurrentForm
		{
			get;
			set;
		}

		public string CurrentGroup
		{
			get;
			set;
		}

		public string CurrentUser
		{
			get;
			set;
		}

		public MatriceExec(DataTable matrice, Matrice frm)
		{
			// A fresh GUID gives each run its own log name.
			this.logFileName = string.Concat("ApplyPermission_", Guid.NewGuid());
			this.adHelper = new ActiveDirectoryHlp();
			this.CurrentForm = frm;
			if (matrice != null)
			{
				this.MatricePermission = matrice;
				this.groupList = new List<string>();
				this.userList = new List<User>();
				foreach (DataColumn column in matrice.Columns)
				{
					// Identity columns are matched case-insensitively. Every other column,
					// whatever its contents, is treated as a group.
					if (column.ColumnName.ToUpper() == "NOM" || column.ColumnName.ToUpper() == "PRENOM" || column.ColumnName.ToUpper() == "UTILISATEUR")
					{
						continue;
					}
					this.groupList.Add(column.ColumnName);
				}
				foreach (DataRow row in matrice.Rows)
				{
					// Blank and DBNull cells both convert to an empty string, so rows without a
					// login are skipped.
					if (string.IsNullOrEmpty(row["Utilisateur"].ToString()))
					{
						continue;
					}
					this.userList.Add(new User()
					{
						Nom = row["Nom"].ToString(),
						Prenom = row["Prenom"].ToString(),
						UserName = row["Utilisateur"].ToString()
					});
				}
			}
		}

		/// <summary>
		/// Same as the constructor above, except that the directory helper is created with the
		/// given credentials; this is the one Matrice uses.
		/// </summary>
		public MatriceExec(DataTable matrice, Matrice frm, string user, string password)
		{
			this.logFileName = string.Concat("ApplyPermission_", Guid.NewGuid());
			this.adHelper = new ActiveDirectoryHlp(user, password);
			this.CurrentForm = frm;
			if (matrice != null)
			{
				this.MatricePermission = matrice;
				this.groupList = new List<string>();
				this.userList = new List<User>();
				foreach (DataColumn column in matrice.Columns)
				{
					if (column.ColumnName.ToUpper() == "NOM" || column.ColumnName.ToUpper() == "PRENOM" || column.ColumnName.ToUpper() == "UTILISATEUR")
					{
						continue;
					}
					this.groupList.Add(column.ColumnName);
				}
				foreach (DataRow row in matrice.Rows)
				{
					if (string.IsNullOrEmpty(row["Utilisateur"].ToString()))
					{
						continue;
					}
					this.userList.Add(new User()
					{
						Nom = row["Nom"].ToString(),
						Prenom = row["Prenom"].ToString(),
						UserName = row["Utilisateur"].ToString()
					});
				}
			}
		}

		public void applyPermission()
		{
			foreach (string group in this.groupList)
			{
				this.CurrentGroup = group;
				// Clearing before adding makes a run replace memberships instead of accumulating
				// them. A user not marked L or E in the matrix ends up in neither group.
				this.clearGroup(string.Format("G_{0}_L", group));
				this.clearGroup(string.Format("G_{0}_E", group));
				foreach (DataRow row in this.MatricePermission.Rows)
				{
					if (!string.IsNullOrEmpty(row["Utilisateur"].ToString()))
					{
						this.CurrentUser = row["Utilisateur"].ToString();
						// An empty or missing cell converts to an empty string, so setPermission
						// adds the user to no group.
						this.setPermission(group, row["Utilisateur"].ToString(), row[group].ToString());
					}
					else
					{
						LogWriter.LogWrite(this.logFileName, string.Format("ApplyPermission User empty Error:{0} {1}", row["Nom"].ToString(), row["Prenom"].ToString()));
					}
				}
			}
		}

		private void clearGroup(string group)
		{
			try
			{
				// The # to . replacement matches setPermission's, so the same group name is
				// emptied and then filled.
				foreach (ADUserDetail member in this.adHelper.GetUserFromGroup(group.Replace("#", ".")))
				{
					this.adHelper.RemoveUserToGroup(member.LoginName, group.Replace("#", "."));
				}
			}
			catch (Exception exception)
			{
				// The inner exception is logged when present, because it usually carries the
				// directory error. A failure stops clearing this group but not the run.
				LogWriter.LogWrite(this.logFileName, string.Format("clearGroup Error:{0} ", exception.InnerException ?? exception));
			}
		}

		private void setPermission(string group, string user, string permission)
		{
			group = group.Replace("#", ".");
			this.CurrentForm.UpdateUI(string.Format("{0}:{1}", group, user));
			// The comparison is exact and case-sensitive. A lowercase l, a blank or any other
			// value leaves the user out, after only the progress update.
			if (permission == "L")
			{
				try
				{
					this.adHelper.AddUserToGroup(user, string.Format("G_{0}_L", group));
					LogWriter.LogWrite(this.logFileName, string.Format("Set permission for user:{0} in group: G_{1}_L to :{2}", user, group, permission));
				}
				catch (Exception exception)
				{
					LogWriter.LogWrite(this.logFileName, string.Format("Set permission Error:{0} ", exception.Message));
				}
			}
			else if (permission == "E")
			{
				try
				{
					this.adHelper.AddUserToGroup(user, string.Format("G_{0}_E", group));
					LogWriter.LogWrite(this.logFileName, string.Format("Set permission for user:{0} in group: G_{1}_E to :{2}", user, group, permission));
				}
				catch (Exception exception)
				{
					LogWriter.LogWrite(this.logFileName, string.Format("Set permission Error:{0} ", exception.Message));
				}
			}
		}
	}
}
