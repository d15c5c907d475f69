/*
 * Keeps title, info and footer text, an entity type and an element sequence in plain fields, and
 * copies them into the control's text blocks and list view only inside UserControl_Loaded.
 * Changing a property after that handler has run does not update the screen unless it runs again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using Dradetro.FieldValues.Base;

namespace Dradetro.FieldValues.Gui
{
    /// <summary>
    /// Lógica de interacción para FVFlowDocument.xaml
    /// </summary>
    public partial class FVFlowDocument
    {
        public FVFlowDocument()
        {
            this.InitializeComponent();
            // Placeholder texts, so each text block shows something even when the caller sets
            // nothing.
            _footer = "footer";
            _title = "title";
            _info = "info";
        }

        public EntityType EntityType
        {
            get { return _entityType; }
            set { _entityType = value; }
        }

        public String Footer
        {
            get { return _footer; }
            set { _footer = value; }
        }

        public String Title
        {
            get { return _title; }
            set { _title = value; }
        }

        /// <summary>
        /// Exposes the FlowDocument named flow in the XAML so callers can print or embed it; there
        /// is no setter.
        /// </summary>
        public System.Windows.Documents.FlowDocument Flow
        {
            get { return this.flow; }
        }

        public String Info
        {
            get { return _info; }
            set { _info = value; }
        }

        public IEnumerable Elements
        {
            get { return _elements; }
            set { _elements = value; }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            txblockFooter.Text = _footer;
            txblockInfo.Text = _info;
            txblockTitle.Text = _title;
            // Columns are built from the entity type before ItemsSource is assigned, so rows bind
            // against columns that already exist; a null entity type goes to CreateColumns as is.
            fvListView.CreateColumns(_entityType);
            fvListView.ItemsSource = _elements;
        }

        private string _footer;
        private string _title;
        private string _info;
        private IEnumerable _elements;
        private EntityType _entityType;
    }
}
