-- The event log that ExternalEventLogItemRepository searches, and the user its connection string names.
CREATE DATABASE IF NOT EXISTS EW_ServerDB;

CREATE TABLE IF NOT EXISTS EW_ServerDB.remote_event_log (
    ID BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Title VARCHAR(255) NOT NULL DEFAULT '',
    Artist VARCHAR(255) NOT NULL DEFAULT '',
    Type VARCHAR(50) NOT NULL DEFAULT '',
    Event VARCHAR(255) NOT NULL DEFAULT '',
    DateTimeStamp DATETIME NOT NULL,
    Cart VARCHAR(50) NOT NULL DEFAULT '',
    Cut VARCHAR(50) NOT NULL DEFAULT '',
    Status VARCHAR(50) NOT NULL DEFAULT '',
    Source INT NOT NULL,
    SourceName VARCHAR(255) NOT NULL DEFAULT '',
    SentFrom VARCHAR(255) NOT NULL DEFAULT ''
);

CREATE USER IF NOT EXISTS 'YOUR_DB_USER'@'%' IDENTIFIED BY 'YOUR_DB_PASSWORD';
-- The repository searches and adds entries.
GRANT SELECT, INSERT ON EW_ServerDB.remote_event_log TO 'YOUR_DB_USER'@'%';
