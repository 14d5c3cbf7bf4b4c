/*
 * Filters types for the workflow designer's type browser so that only classes marked with
 * ScreenAttribute are offered, and supplies the matching description text.
 */
using System;
using System.Globalization;

using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;

namespace Fensanix.Foundation.SlimScreen.Wwf.Design
{
    public class SlimScreenTypeFilterProvider : ITypeFilterProvider
    {
        public SlimScreenTypeFilterProvider()
        {
        }

        public SlimScreenTypeFilterProvider( IServiceProvider provider )
        {
        }

        #region ITypeFilterProvider Members

        public bool CanFilterType( Type type, bool throwOnError )
        {
            // Attribute.GetCustomAttribute also searches base classes, so a subclass of a marked
            // class passes too.
            ScreenAttribute screenAttribute = Attribute.GetCustomAttribute( type, typeof( ScreenAttribute ) ) as ScreenAttribute;

            bool result = screenAttribute != null;

            // When throwOnError is false, a type without the attribute just yields false; when it
            // is true, the same type raises ArgumentException instead.
            if ( throwOnError == true && result == false )
            {
                throw new ArgumentException( "Type does not has a " + typeof( ScreenAttribute ).ToString( ) + " on class level." );
            }
            
            return result;
        }

        public string FilterDescription
        {
            get
            {
                return String.Format( CultureInfo.InvariantCulture, "Types that have the '{0}' attribute on class level.", typeof( ScreenAttribute ) );
            }
        }

        #endregion
    }
}
