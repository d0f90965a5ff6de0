/*
 * Stores and reads string values in the Windows registry, under a key path built from
 * Consts.APP_REG_ROOT and a container name, below a root hive that defaults to the current user.
 * Each Set, Get and Delete overload can go one level deeper into a named child key. No key handle
 * is kept between calls: each call opens its key again from the root. Failures are caught and
 * turned into return values: false from Set and Delete, an empty string from Get, and null from
 * the two listing methods.
 */
using System;

namespace MilaRo.Common
{
    using System.IO;

    using MilaRo.Common.Diagnostics;

    /// <summary>
    /// Application name space setting volume
    /// </summary>
    public class Settings
    {
        private const string TAG = "Settings";

        /// <summary>
        /// The bare container name given to the constructor; the Container property puts
        /// Consts.APP_REG_ROOT in front of it.
        /// </summary>
        protected string _container;
        private Microsoft.Win32.RegistryKey _regRoot;

        public Settings(string container)
        {
            _container = container;

            // Using HKEY_CURRENT_USER makes the values per user; the other constructor lets a
            // caller pick another hive.
            _regRoot = Microsoft.Win32.Registry.CurrentUser; //default use current user
        }

        public Settings(Microsoft.Win32.RegistryKey regRoot, string container)
        {
            _container = container;
            _regRoot = regRoot;
        }


        private Microsoft.Win32.RegistryKey RegRoot
        {
            get { return _regRoot; }
        }

        private string Container
        {
            // For the container "UnitTest" the path is Consts.APP_REG_ROOT, a backslash, then
            // "UnitTest".
            get { return Consts.APP_REG_ROOT + "\\" + _container; }
        }

        public bool Set(string name, string value)
        {
            Assert.NotNEWS(name);

            try
            {
                // CreateSubKey opens the key or creates it along with any missing parents, so Set
                // also works when nothing has been stored yet.
                Microsoft.Win32.RegistryKey container = RegRoot.CreateSubKey(Container);
                // The value is stored as REG_EXPAND_SZ, and GetValue with default options expands
                // environment references, so a stored "%TEMP%\x" is read back as the expanded
                // path.
                container.SetValue(name, value, Microsoft.Win32.RegistryValueKind.ExpandString);

                return true;
            }
            catch (Exception e)
            {
                // Errors such as a denied access end here, and the caller only gets false.
                Logger.W(TAG, "Set Failed: name = {0}, value = {1}, e = {2}", name, value, e);

                return false;
            }
        }

        public bool Set(string child, string name, string value)
        {
            Assert.NotNEWS(child);
            Assert.NotNEWS(name);
            // Only this overload checks that value is not null; the one-level Set does not.
            Assert.NotNull(value);

            try
            {
                // On Windows, Path.Combine joins with a backslash, the registry path separator, so
                // the child "subkey" gives Container followed by "\subkey".
                string path = Path.Combine(Container, child);
                Microsoft.Win32.RegistryKey container = RegRoot.CreateSubKey(path);
                container.SetValue(name, value, Microsoft.Win32.RegistryValueKind.ExpandString);

                return true;
            }
            catch (Exception e)
            {
                Logger.W(TAG,
                    "Set Failed: child = {0}, name = {1}, value = {2}, e = {3}", child, name, value, e);
                return false;
            }
        }

        public string Get(string name)
        {
            Assert.NotNEWS(name);

            try
            {
                Microsoft.Win32.RegistryKey container = RegRoot.OpenSubKey(Container);

                // A missing name gives the supplied default, string.Empty. A missing container
                // makes OpenSubKey return null, so this call throws and the catch also returns
                // string.Empty. Non-string values such as DWORDs come back through ToString.
                Object result = container.GetValue(name, string.Empty);
                return (result ?? "").ToString(); //转换成字符串

            }
            catch (Exception e)
            {
                Logger.D(TAG, "Get Failed: name = {0}, e = {1}", name, e);
                return string.Empty;
            }
        }

        public string Get(string child, string name)
        {
            Assert.NotNEWS(child);
            Assert.NotNEWS(name);

            try
            {
                string path = Path.Combine(Container, child);
                Microsoft.Win32.RegistryKey container = RegRoot.OpenSubKey(path);

                Object result = container.GetValue(name, string.Empty);
                return (result ?? "").ToString();
            }
            catch (Exception e)
            {
                Logger.D(TAG, "Get Failed: Child = {0}, name = {1}, e = {2}", child, name, e);
                return string.Empty;
            }
        }

        public bool Delete(string name)
        {
            Assert.NotNEWS(name);

            try
            {
                // The key is opened writable because DeleteValue needs that. Deleting a name that
                // does not exist throws, so the method returns false for it.
                Microsoft.Win32.RegistryKey container = RegRoot.OpenSubKey(Container, true);

                container.DeleteValue(name);

                return true;
            }
            catch (Exception e)
            {
                Logger.W(TAG, "Delete Failed: name = {0}, e = {1}", name, e);

                return false;
            }

        }

        public bool Delete(string child, string name)
        {
            Assert.NotNEWS(child);
            Assert.NotNEWS(name);

            try
            {
                string path = Path.Combine(Container, child);
                Microsoft.Win32.RegistryKey container = RegRoot.OpenSubKey(path, true);

                container.DeleteValue(name);

                return true;
            }
            catch (Exception e)
            {
                Logger.W(TAG, "Delete Failed: name = {0}, e = {1}", name, e);

                return false;
            }

        }

        /// <summary>
        /// List all value names under child.
        /// </summary>
        /// <param name="child">The child container, default return Settings itself values.</param>
        /// <returns>List all value names. return null if failed to list properties.</returns>
        public string[] ListValueNames(string child = "")
        {
            try
            {
                string path = Container;
                // With the default empty child, the container's own value names are listed; a
                // non-empty child is looked up one level below it.
                if (!string.IsNullOrEmpty(child))
                {
                    path = Path.Combine(Container, child);
                }
                // The key is opened read-only. A missing key gives null, and the call below then
                // throws, so callers get null and must check for it.
                Microsoft.Win32.RegistryKey container = RegRoot.OpenSubKey(path, false);

                return container.GetValueNames();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public string[] ListContainers()
        {
            try
            {
                Microsoft.Win32.RegistryKey container = RegRoot.OpenSubKey(Container, false);

                // GetSubKeyNames gives only the direct child keys, which are the names the child
                // parameter of the other methods accepts.
                return container.GetSubKeyNames();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Unit test method
        /// </summary>
        public static void UnitTest()
        {
            // Writes real entries under the "UnitTest" container of the current user: one at the
            // top level and one in the child "subkey".
            Settings uTest = new Settings("UnitTest");
            uTest.Set("key", "value");
            uTest.Get("key");

            uTest.Set("subkey", "key", "value");
            uTest.Get("subkey", "key");
        }
    }

}
