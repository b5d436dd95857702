/*
 * Lists, adds and updates clients and distributors in the shared context, and checks whether their
 * names are taken. Lookups by id use SingleOrDefault and return null when nothing matches. The
 * update methods fetch the tracked entity, copy the editable fields onto it and save, so any field
 * not copied keeps its stored value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZENRITIX.LicenseServer.Data.Model;

namespace ZENRITIX.LicenseServer.Data.Repositories
{
    public class ClientRepository : DataRepository
    {
        public List<Client> ListClients()
        {
            return this.Context.Clients.ToList();
        }
        public List<Distributor> ListDistributors()
        {
            return this.Context.Distributors.ToList();
        }
        public void AddClient(Client _client)
        {
            this.Context.Clients.Add(_client);
            this.Context.SaveChanges();
        }
        public void AddDistributor(Distributor _distributor)
        {
            this.Context.Distributors.Add(_distributor);
            this.Context.SaveChanges();
        }
        public Client GetClient(int _id)
        {
            return this.Context.Clients.SingleOrDefault(c => c.Id == _id);
        }
        public Distributor GetDistributor(int _id)
        {
            return this.Context.Distributors.SingleOrDefault(d => d.Id == _id);
        }
        /// <summary>
        /// GetClient returns null for an unknown id, so the next line then throws
        /// NullReferenceException; only Name, ContactName and ExternalReference change.
        /// </summary>
        public void UpdateClient(Client _client)
        {
            Client client = this.GetClient(_client.Id);
            client.Name = _client.Name;
            client.ContactName = _client.ContactName;
            client.ExternalReference = _client.ExternalReference;
            this.Context.SaveChanges();
        }
        public void UpdateDistributor(Distributor _distributor)
        {
            // Follows the same pattern as UpdateClient, so an unknown id throws on the first field
            // copy.
            Distributor distributor = this.GetDistributor(_distributor.Id);
            distributor.Name = _distributor.Name;
            distributor.ContactName = _distributor.ContactName;
            distributor.ExternalReference = _distributor.ExternalReference;
            this.Context.SaveChanges();
        }
        /// <summary>
        /// A zero _clientId asks whether any client uses the name; a non-zero one excludes that
        /// client. Editing client 7 with its unchanged name gives false, while another client
        /// already holding the name gives true.
        /// </summary>
        public bool ClientExists(string _clientName, int _clientId = 0)
        {
            if (_clientId == 0)
            {
                return this.Context.Clients.Count(c => c.Name == _clientName) > 0;
            }
            else
            {
                return this.Context.Clients.Count(c => c.Name == _clientName && c.Id != _clientId) > 0;
            }
        }

        /// <summary>
        /// Works like ClientExists: zero means a new distributor, otherwise the record with
        /// _distributorId is ignored.
        /// </summary>
        public bool DistributorExists(string _distributorName, int _distributorId = 0)
        {
            if (_distributorId == 0)
            {
                return this.Context.Distributors.Count(d => d.Name == _distributorName) > 0;
            }
            else
            {
                return this.Context.Distributors.Count(d => d.Name == _distributorName && d.Id != _distributorId) > 0;
            }
        }
    }
}
