-- The event log that ExternalEventLogItemRepository searches, and the user its connection string names.
CREATE DATABASE IF NOT EXISTS EW_ServerDB;

-- The text columns may be NULL; the repository reads a NULL as an empty value.
CREATE TABLE IF NOT EXISTS EW_ServerDB.remote_event_log (
    ID BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Title VARCHAR(255),
    Artist VARCHAR(255),
    Type VARCHAR(50),
    Event VARCHAR(255),
    DateTimeStamp DATETIME NOT NULL,
    Cart VARCHAR(50),
    Cut VARCHAR(50),
    Status VARCHAR(50),
    Source INT NOT NULL,
    SourceName VARCHAR(255),
    SentFrom VARCHAR(255)
);

CREATE USER IF NOT EXISTS 'YOUR_DB_USER'@'%' IDENTIFIED BY 'YOUR_DB_PASSWORD';
-- The repository searches and adds entries.
GRANT SELECT, INSERT ON EW_ServerDB.remote_event_log TO 'YOUR_DB_USER'@'%';
