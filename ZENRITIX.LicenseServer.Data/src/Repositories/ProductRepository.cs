/*
 * Adds, updates and lists products and modules in the shared context, saving after each change.
 * Single-item lookups use Single, so an unknown id throws InvalidOperationException instead of
 * returning null.
 */
using ZENRITIX.LicenseServer.Data.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZENRITIX.LicenseServer.Data.Repositories
{
    public class ProductRepository : DataRepository
    {
        public void AddProduct(Product _product)
        {
            this.Context.Products.Add(_product);
            this.Context.SaveChanges();
        }
        /// <summary>
        /// Only Name and Version are copied onto the tracked product.
        /// </summary>
        public void UpdateProduct(Product _product)
        {
            Product product = this.GetProduct(_product.Id);
            product.Name = _product.Name;
            product.Version = _product.Version;
            this.Context.SaveChanges();
        }

        public void AddModule(Module _module)
        {
            this.Context.Modules.Add(_module);
            this.Context.SaveChanges();
        }

        /// <summary>
        /// Fetching by id removes the context's tracked instance, so a detached _module passed in
        /// by the caller still works.
        /// </summary>
        public void RemoveModule(Module _module)
        {
            Module module = this.GetModule(_module.Id);
            this.Context.Modules.Remove(module);
            this.Context.SaveChanges();
        }

        public Product GetProduct(int _id)
        {
            return this.Context.Products.Single(p => p.Id == _id);
        }
        public List<Product> ListProducts()
        {
            return this.Context.Products.ToList();
        }

        public List<Module> ListModules()
        {
            return this.Context.Modules.ToList();
        }

        /// <summary>
        /// Filters on ProductId so that only the given product's modules are listed.
        /// </summary>
        public List<Module> ListModules(Product _product)
        {
            return this.Context.Modules.Where(m => m.ProductId == _product.Id).ToList();
        }

        public Module GetModule(int _id)
        {
            return this.Context.Modules.Single(m => m.Id == _id);
        }
    }
}
