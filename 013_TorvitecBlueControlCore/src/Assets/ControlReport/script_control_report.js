function openTab(evt, tabName) {
    var i, contents = document.getElementsByClassName("tabcontent"), links = document.getElementsByClassName("tablinks");
    for (i = 0; i < contents.length; i++) { contents[i].style.display = "none"; }
    for (i = 0; i < links.length; i++) { links[i].className = links[i].className.replace(" active", ""); }
    document.getElementById(tabName).style.display = "block";
    evt.currentTarget.className += " active";
}
document.getElementById("defaultOpen").click();
