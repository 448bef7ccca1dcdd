using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Client.Services;
using Common.Model;
using CR_ClientManagerService;
using CynerenLabels._Labels;
using VisualApplicationFramework;

namespace SymeLor.Windows.Wizard
{
    /// <summary>
    /// The steps that fill in a customer: who it is and the tax codes, then where it lives and
    /// how to reach it. The fields are bound to the customer, which PageWizard hands back.
    /// </summary>
    public class Wizard_Customer : AncestralStepWizard
    {
        public Wizard_Customer(CustomerModel customer, string title, Service service, ClientManagerService client)
        {
            // Model is set first: each binding takes it as Source when made, so the fields follow
            // this customer.
            Model = customer;

            var person = step(title);
            field(person, Labels.Customer, nameof(CustomerModel.Customer));
            field(person, Labels.FiscalCode, nameof(CustomerModel.FiscalCode));
            field(person, Labels.VatNumber, nameof(CustomerModel.VatNumber));
            field(person, Labels.SdiCode, nameof(CustomerModel.CodeSdi));

            var contacts = step(Labels.Address);
            field(contacts, Labels.Address, nameof(CustomerModel.Address));
            field(contacts, Labels.PostalCode, nameof(CustomerModel.PostalCode));
            field(contacts, Labels.City, nameof(CustomerModel.City));
            field(contacts, Labels.Province, nameof(CustomerModel.Province));
            field(contacts, Labels.Country, nameof(CustomerModel.Country));
            field(contacts, Labels.Tel, nameof(CustomerModel.Tel));
            field(contacts, Labels.Cell, nameof(CustomerModel.Cell));
            field(contacts, Labels.Email, nameof(CustomerModel.Email));
        }

        /// <summary>
        /// Steps appear in the order they are made, each headed by its title label.
        /// </summary>
        private StackPanel step(string title)
        {
            var panel = new StackPanel();
            panel.AddLabel(title, LabelDictionary.Appesantito);
            Steps.Add(panel);
            return panel;
        }

        /// <summary>
        /// Each field writes back into Model; a TextBox Text binding updates its source when focus
        /// leaves, so the last field typed is written only on leaving it.
        /// </summary>
        private void field(FrameworkElement step, string label, string property)
        {
            step.AddTextBox(label).SetBinding(TextBox.TextProperty, new Binding(property) { Source = Model, Mode = BindingMode.TwoWay });
        }
    }
}
