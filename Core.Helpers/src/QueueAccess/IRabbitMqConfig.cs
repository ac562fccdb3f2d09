/*
 * Exposes read-only RabbitMQ settings: host name, user name, password and an integer port for the
 * connection, plus one queue name for each kind of job, running from workflow and export through
 * to new users.
 */
namespace Core.Helpers.QueueAccess
{
    public interface IRabbitMqConfig
    {
        string RabbitMqHostName { get; }
        string RabbitMqUsername { get; }
        string RabbitMqPassword { get; }
        int RabbitMqPort { get; }
        string RabbitMqWorkflowQueue { get; }
        string RabbitMqExportQueue { get; }
        string RabbitMqPeopleMergeQueue { get; }
        string RabbitMqReportQueue { get; }
        string RabbitMqAutoDispoQueue { get; }
        string RabbitMqImportQueue { get; }
        string RabbitMqDataDeleteQueue { get; }
        string RabbitMqVerificationQueue { get; }
        string RabbitMqNewUsersQueue { get; }
    }
}
