/*
 * Holds a user name, a password and a system time result as bindable state, and raises
 * PropertyChanged with the property's name after each assignment so listeners can reread that
 * value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using RennoNor.DNA.Common;
using System.ComponentModel;

using System.Net.Sockets;



namespace RennoNor.DNA.Common
{
    public class GetSystemTimeInfo : INotifyPropertyChanged
    {
        private String _userName;
        private String _password;
        /// <summary>
        /// Assigned only through SystemTime_Result in this class, so each change is announced.
        /// </summary>
        private SystemTimeResult _systemTimeResult;

        public String UserName
        {
            get
            {
                return this._userName;
            }
            set
            {
                this._userName = value;
                // Raised on every set, even when the new value equals the old one, since nothing
                // is compared.
                this.OnPropertyChanged("UserName");
            }
        }

        public String Password
        {
            get
            {
                return this._password;
            }
            set
            {
                this._password = value;
                this.OnPropertyChanged("Password");
            }
        }

        public SystemTimeResult SystemTime_Result
        {
            get
            {
                return this._systemTimeResult;
            }
            set
            {
                this._systemTimeResult = value;
                // The string must match the property name exactly for listeners that filter on it.
                this.OnPropertyChanged("SystemTime_Result");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null, so nothing is raised.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

}
