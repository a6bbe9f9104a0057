/*
 * Holds one user row as a ReactiveObject: ids, name, email, role name, a checked flag and a linked
 * QuickBooks employee. Each setter returns early when the value is unchanged; otherwise it stores
 * the value and calls raisePropertyChanged with the property's name. UserName is the one property
 * that refuses null on set and throws on read until it has been assigned.
 */
namespace Evtalix.QuickBooks.App.Models
{
	using System;
	using Evtalix.QuickBooks.Services.Model;
	using ReactiveUI;

	public class UserDataModel : ReactiveObject
	{
		private int _userId;
		private int _roleId;
		private string _userName;
		private string _userEmail;
		private string _roleName;
		private bool _checked;
		private IQBEmployee _employee;

		public virtual int UserId
		{
			get { return this._userId; }

			set
			{
				if (this._userId == value) return;
				this._userId = value;
				this.raisePropertyChanged("UserId");
			}
		}

		public virtual int RoleId
		{
			get { return this._roleId; }

			set
			{
				if (this._roleId == value) return;
				this._roleId = value;
				this.raisePropertyChanged("RoleId");
			}
		}

		public virtual string UserName
		{
			get
			{
				// Reading UserName before it is assigned throws, while UserEmail and RoleName
				// simply return null.
				if (this._userName == null) throw new InvalidOperationException("UserName is not set.");
				return this._userName;
			}

			set
			{
				if (value == null) throw new ArgumentNullException("value");
				// string.Equals compares ordinally and is case-sensitive, so changing "Bob" to
				// "bob" counts as a change and calls raisePropertyChanged.
				if (string.Equals(this._userName, value)) return;
				this._userName = value;
				this.raisePropertyChanged("UserName");
			}
		}

		public virtual string UserEmail
		{
			get { return this._userEmail; }

			set
			{
				if (string.Equals(this._userEmail, value)) return;
				this._userEmail = value;
				this.raisePropertyChanged("UserEmail");
			}
		}

		public virtual string RoleName
		{
			get { return this._roleName; }

			set
			{
				if (string.Equals(this._roleName, value)) return;
				this._roleName = value;
				this.raisePropertyChanged("RoleName");
			}
		}

		public virtual bool Checked
		{
			get { return this._checked; }

			set
			{
				if (this._checked == value) return;
				this._checked = value;
				this.raisePropertyChanged("Checked");
			}
		}

		public virtual IQBEmployee Employee
		{
			get { return this._employee; }

			set
			{
				// Only reference identity is compared, so assigning a different but equal employee
				// object still counts as a change.
				if (ReferenceEquals(this._employee, value)) return;
				this._employee = value;
				this.raisePropertyChanged("Employee");
			}
        }
    }
}
