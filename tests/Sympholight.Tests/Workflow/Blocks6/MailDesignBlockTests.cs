using System;
using System.Linq;
using A;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Model;
using Torverex.Base;
using Torverex.Base.Utils;
using Xunit;

namespace Sympholight.Tests.Workflow.Blocks6
{
    /// <summary>
    /// The mail block's designer as CoreLifetimeManager registers it (<see cref="SendMailDesignTimeBlockFactory"/>): the
    /// password is saved with the show encrypted, not as text, and comes back when the show loads.
    /// </summary>
    public class MailDesignBlockTests
    {
        [Fact]
        public void ThePasswordIsSavedEncryptedAndReadBack()
        {
            SympholightInitialization.Initialize();
            var design = new DesignTimeWorkflowModel();
            design.RegisterBlockFactory(SendMailDesignTimeBlockFactory.Instance);
            var tab = design.CreateTab("Main").TabIdentifier;
            var mail = design.CreateDesignTimeBlock(SendMailBlockDescriptors.Type, 0, 0, tab, null, Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
            ((SecureStringDesignTimeBlockProperty)mail.GetProperty(SendMailBlockDescriptors.EmailPasswordProperty)).Value = Security.ConvertToSecureString("s3cret");

            var saved = (PersistentWorkflowModel)new PersistentModelWriter(design).SaveToPersistentModel();
            var savedPassword = saved.Blocks.Single().Properties.Single(p => p.Identifier == SendMailBlockDescriptors.EmailPasswordProperty.Identifier).Value;
            Assert.NotEqual("s3cret", savedPassword);

            var reloaded = new DesignTimeWorkflowModel();
            reloaded.RegisterBlockFactory(SendMailDesignTimeBlockFactory.Instance);
            Assert.True(new PersistentModelReader(reloaded).LoadFromPersistentModel(saved));
            var password = ((SecureStringDesignTimeBlockProperty)reloaded.FindBlockByBlockId(mail.Id).GetProperty(SendMailBlockDescriptors.EmailPasswordProperty)).Value;
            Assert.Equal("s3cret", Security.ConvertToUnsecureString(password));
        }
    }
}
