/*
 * Dims the parent window to 0.2 opacity and shows a LoadingDialog while this object lives.
 * Disposing it, for example at the end of a using block, runs Close.
 */
using System;
using System.Windows;

namespace SoltaTix.Dialog
{
    public class LoadingDialogObject : IDisposable
    {
        private Window _parent;
        private LoadingDialog _dialog;

        public LoadingDialogObject(Window parent, string content = null)
        {
            _parent = parent;
            _dialog = new LoadingDialog(content);
            _parent.Opacity = 0.2;
            _dialog.Show();
        }



        public void Dispose()
        {            
            Close();
        }

        /// <summary>
        /// Restores the parent's opacity to 1 and closes the dialog. Each field is nulled
        /// afterwards, so a second call does nothing, such as Close followed by Dispose.
        /// </summary>
        public void Close() 
        {
            if (_parent != null) 
            {
                _parent.Opacity = 1;
                _parent = null;
            }
            if (_dialog != null) 
            {
                _dialog.Close();
                _dialog = null;
            }
        }
    }
}
