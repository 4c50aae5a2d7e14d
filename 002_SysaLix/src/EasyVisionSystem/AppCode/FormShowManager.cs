/*
 * Keeps one live instance per form type and name, so repeated requests reuse the same window
 * instead of opening new ones. Show and ShowDialog look up a key in the shared static dictionary.
 * When the key is new or its form has been disposed, they create the form through reflection with
 * the given constructor arguments, and then display it. Dispose closes and disposes every cached
 * form and empties the dictionary.
 */
using System;
using System.Collections.Concurrent;
using System.Windows.Forms;

namespace SysaLix.EasyVisionSystem.AppCode
{
    public class FormShowManager
    {
        private static ConcurrentDictionary<string, Form> _showFormInstances = new ConcurrentDictionary<string, Form>();

        public static T Show<T>(params object[] arguments) where T : Form
        {
            return Show<T>("main", arguments);
        }

        public static T Show<T>(string formName, params object[] arguments) where T : Form
        {
            var type = typeof(T);
            // Show keys combine type and name, e.g. the default name gives "<FullName>_main". A
            // form from Show therefore never shares an instance with ShowDialog, which keys by
            // FullName alone.
            string key = type.FullName + "_" + formName;
            // Arguments are only used when a form is created; a cached, undisposed form is
            // returned as it is, whatever arguments are passed now.
            var instance = _showFormInstances.GetOrAdd(key, t => CreateFormInstance(type, arguments));
            if (instance == null || instance.IsDisposed)
            {
                instance = CreateFormInstance(type, arguments);
                _showFormInstances[key] = instance;
            }

            instance.TopMost = true;
            instance.Show();
            instance.Focus();
            return (T)instance;
        }

        public static DialogResult ShowDialog<T>(params object[] arguments) where T : Form
        {
            var type = typeof(T);
            string key = type.FullName ?? "";
            var instance = _showFormInstances.GetOrAdd(key, t => CreateFormInstance(type, arguments));
            if (instance == null || instance.IsDisposed)
            {
                instance = _showFormInstances[key] = CreateFormInstance(type, arguments);
            }

            return instance.ShowDialog();
        }

        /// <summary>
        /// Without arguments the parameterless constructor is used; otherwise Activator picks a
        /// constructor matching the argument types and throws if none exists.
        /// </summary>
        private static Form CreateFormInstance(Type formType, object[] arguments)
        {
            if (arguments == null || arguments.Length == 0)
                return (Form)Activator.CreateInstance(formType);
            else
            {
                return (Form)Activator.CreateInstance(formType, arguments);
            }
        }

        public static void Dispose()
        {
            foreach (var pair in _showFormInstances)
            {
                var form = pair.Value;
                if (form != null)
                {
                    form.Close();
                    form.Dispose();
                }
            }

            _showFormInstances.Clear();
        }
    }
}
