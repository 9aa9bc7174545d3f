/*
 * Declares the handler type for a selection-changed event that carries
 * SOLROTIA_DataGridViewModules_SelectionChangedArgs.
 */
using System;
using TelnoTia.Model;
using System.Windows.Forms;

namespace TelnoTia.View
{
    #region Delegate
    
    public delegate void SOLROTIA_DataGridViewModules_SelectionChangedHandler(object sender, SOLROTIA_DataGridViewModules_SelectionChangedArgs e);

    #endregion
}
